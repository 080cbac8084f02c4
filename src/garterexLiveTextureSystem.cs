/*
 * Keeps a list of offscreen orthographic cameras, each of which renders a chosen set of renderers
 * into a small RenderTexture on demand. CreateItem builds a disabled camera under this object and
 * registers the item. RenderAll, or a direct Item.Render call, repositions each camera from its
 * callbacks and draws only the targets by moving them onto a dedicated layer for one Render call.
 * Item.Destroy removes the camera and texture and unregisters the item through the static Instance
 * set in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class garterexLiveTextureSystem : MonoBehaviour
{
	public static garterexLiveTextureSystem Instance
	{
		get
		{
			return garterexLiveTextureSystem.instance;
		}
	}

	private void Awake()
	{
		garterexLiveTextureSystem.instance = this;
	}

	public garterexLiveTextureSystem.Item CreateItem(string name, Func<Vector3> getFollowPos, Func<Vector3> getFollowForward, bool renderFrontOrBack, Func<Renderer[]> getTargetRenderers, float orthographicSize)
	{
		garterexLiveTextureSystem.Item item = new garterexLiveTextureSystem.Item();
		item.Camera = new GameObject(name + " Camera").AddComponent<Camera>();
		item.Camera.clearFlags = CameraClearFlags.Color;
		item.Camera.backgroundColor = Color.clear;
		item.Camera.orthographic = true;
		// Near -1 and far 1 clip everything outside a slab two units deep, centred on the follow
		// position.
		item.Camera.nearClipPlane = -1f;
		item.Camera.farClipPlane = 1f;
		// int.MinValue has only bit 31 set, so the camera sees layer 31 alone.
		item.Camera.cullingMask = int.MinValue;
		// Kept disabled so Unity never renders it on its own; images come only from the
		// Camera.Render call in Item.Render.
		item.Camera.enabled = false;
		item.Camera.transform.parent = base.transform;
		item.Camera.allowDynamicResolution = false;
		item.Camera.allowHDR = false;
		item.Camera.allowMSAA = false;
		item.Camera.useOcclusionCulling = false;
		item.GetFollowPos = getFollowPos;
		item.GetFollowForward = getFollowForward;
		item.RenderFrontOrBack = renderFrontOrBack;
		item.GetTargetRenderers = getTargetRenderers;
		// Every item starts at 64 x 64, and changing these fields makes the next Render rebuild
		// the texture.
		item.TextureWidth = 64;
		item.TextureHeight = 64;
		item.OrthographicSize = orthographicSize;
		this.AllItem.Add(item);
		return item;
	}

	public void RenderAll()
	{
		foreach (garterexLiveTextureSystem.Item item in this.AllItem)
		{
			item.Render();
		}
	}

	private static garterexLiveTextureSystem instance;

	public List<garterexLiveTextureSystem.Item> AllItem;

	[Serializable]
	public class Item
	{
		public RenderTexture Render()
		{
			// After Destroy has removed the camera, the last texture is returned unchanged, and it
			// may be null.
			if (!this.Camera)
			{
				return this.Rt;
			}
			if (this.Rt)
			{
				// The texture is rebuilt only when the size differs. OrthographicSize is copied to
				// the camera only when a texture is created, so a new value takes effect only
				// together with a size change.
				if (this.Rt.width != this.TextureWidth || this.Rt.height != this.TextureHeight)
				{
					this.Rt.Release();
					this.Rt = new RenderTexture(this.TextureWidth, this.TextureHeight, 8, RenderTextureFormat.ARGB64);
					this.Camera.targetTexture = this.Rt;
					this.Camera.orthographicSize = this.OrthographicSize;
				}
			}
			else
			{
				this.Rt = new RenderTexture(this.TextureWidth, this.TextureHeight, 8, RenderTextureFormat.ARGB64);
				this.Camera.targetTexture = this.Rt;
				this.Camera.orthographicSize = this.OrthographicSize;
			}
			this.Camera.transform.position = this.GetFollowPos();
			// When RenderFrontOrBack is false, the follow direction is negated so the camera faces
			// the opposite way.
			this.Camera.transform.rotation = Quaternion.LookRotation(this.GetFollowForward() * ((!this.RenderFrontOrBack) ? -1 : 1));
			Renderer[] renderers = this.GetTargetRenderers();
			int[] originalLayers = new int[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
			{
				Renderer renderer = renderers[i];
				// Original layers are saved by index so the second loop can restore each renderer
				// right after the single synchronous Render.
				originalLayers[i] = renderer.gameObject.layer;
				renderer.gameObject.layer = SRLayers.LiveTextureSystem;
			}
			this.Camera.Render();
			for (int j = 0; j < renderers.Length; j++)
			{
				Renderer renderer = renderers[j];
				renderer.gameObject.layer = originalLayers[j];
			}
			return this.Rt;
		}

		public void Destroy()
		{
			UnityEngine.Object.Destroy(this.Camera.gameObject);
			if (this.Rt)
			{
				this.Rt.Release();
				this.Rt = null;
			}
			garterexLiveTextureSystem.Instance.AllItem.Remove(this);
			// Clearing the callbacks drops the item's references to whatever it followed.
			this.GetFollowPos = null;
			this.GetFollowForward = null;
		}

		public Camera Camera;

		public Func<Vector3> GetFollowPos;

		public Func<Vector3> GetFollowForward;

		public Func<Renderer[]> GetTargetRenderers;

		public RenderTexture Rt;

		public int TextureWidth;

		public int TextureHeight;

		public float OrthographicSize;

		public bool RenderFrontOrBack;
	}
}
