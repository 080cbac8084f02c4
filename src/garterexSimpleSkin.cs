/*
 * Tints every child particle system's start colour and every child sprite renderer, inactive ones
 * included, with Color0 for id 0 or Color1 for id 1. Set collects the children again on each call.
 * Any other id, or Enable set to false, leaves the colours unchanged.
 */
using UnityEngine;

public class garterexSimpleSkin : MonoBehaviour
{
	public bool Enable = true;
	public Color Color0 = Color.white;
	public Color Color1 = new Color(1f, 0.5f, 0.5f);
	private ParticleSystem[] particleSystems;
	private SpriteRenderer[] spriteRenderers;

	public void Set(int id)
	{
		this.particleSystems = base.GetComponentsInChildren<ParticleSystem>(true);
		this.spriteRenderers = base.GetComponentsInChildren<SpriteRenderer>(true);
		if (!this.Enable)
		{
			return;
		}
		if (id == 0)
		{
			this.SetColor(this.Color0);
			return;
		}
		if (id != 1)
		{
			return;
		}
		this.SetColor(this.Color1);
	}

	private void SetColor(Color _color)
	{
		if (this.particleSystems != null && this.particleSystems.Length != 0)
		{
			foreach (ParticleSystem particleSystem in this.particleSystems)
			{
				// MainModule is a struct handle, but assigning through it still changes the
				// particle system, so the local copy is enough.
				ParticleSystem.MainModule main = particleSystem.main;
				main.startColor = _color;
			}
		}
		if (this.spriteRenderers != null && this.spriteRenderers.Length != 0)
		{
			foreach (SpriteRenderer spriteRenderer in this.spriteRenderers)
			{
				spriteRenderer.color = _color;
			}
		}
	}
}
