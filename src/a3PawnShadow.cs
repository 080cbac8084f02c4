/*
 * Each frame, also in the editor, centers and stretches a shadow under a pawn to fit the body
 * bounds joined with half-size head bounds. It also copies the body ink's multiplier and shake
 * flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class a3PawnShadow : MonoBehaviour 
{
	public a3InkSpriterMkIIIRenderer HatInkRenderer;
	private SpriteRenderer HatSpriteRenderer;

	public a3InkSpriterMkIIIRenderer HeadInkRenderer;
	private SpriteRenderer HeadSpriteRenderer;

	public a3InkSpriterMkIIIRenderer BodyInkRenderer;
	private SpriteRenderer BodySpriteRenderer;

	private a3InkSpriterMkIIIRenderer ShadowInkRenderer;

	private void Awake()
	{
	}

	private void OnEnable()
	{
		HeadSpriteRenderer = HeadInkRenderer.GetComponent<SpriteRenderer>();
		HatSpriteRenderer = HatInkRenderer.GetComponent<SpriteRenderer>();
		BodySpriteRenderer = BodyInkRenderer.GetComponent<SpriteRenderer>();

		ShadowInkRenderer = GetComponent<a3InkSpriterMkIIIRenderer>();
	}

	void Update()
	{
		// Example: body spans -0.5 to 0.5 and a 0.8-wide head at 0.5 becomes 0.3 to 0.7. The union
		// is -0.5 to 0.7, so x goes to 0.1 and the x scale to 1.2 × 0.88 = 1.056.
		var upperBodyBounds = new Bounds(HeadSpriteRenderer.bounds.center,
			HeadSpriteRenderer.bounds.size * 0.5f
		);
		
		var whole = BodySpriteRenderer.bounds;
		whole.Encapsulate(upperBodyBounds);

		var p = transform.position;
		p.x = whole.center.x;
		transform.position = p;

		var s = transform.localScale;
		s.x = whole.size.x * 0.88f;
		
		transform.localScale = s;
		
		ShadowInkRenderer.SetMultiplier(BodyInkRenderer.Multiplier);
		ShadowInkRenderer.InkShake = BodyInkRenderer.InkShake;
	}
}
