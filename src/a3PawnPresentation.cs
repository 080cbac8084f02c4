/*
 * Drives a pawn's layered sprite look: which sprites and colors its parts show, their draw order,
 * facing, body spin, trails and ink settings. Skin objects copy sprites and colors between
 * themselves and the part renderers, and re-capture each part's ink base color so later tints
 * start from the skin's colors. Awake caches the animator, the hat, head and body inks, the face
 * and the trails, and turns the trails off. Each Update then spins the body and pushes
 * TotalColorMultiplier into those three inks and the face.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Animations;

public class a3PawnPresentation : MonoBehaviour
{
    /// <summary>
    /// Shared by every pawn; Awake calls ApplyAntiviral, so a later change reaches a pawn only when
    /// ApplyAntiviral is called on it again.
    /// </summary>
    public static bool MaskOn = false;
    
    /// <summary>
    /// A stored look holding one sprite and color per part, which Show writes onto a pawn's
    /// renderers and Modify reads back from them.
    /// </summary>
    [Serializable]
    public class Skin
    {
        [BoxGroup("Hat")] public Sprite HatSprite;
        [BoxGroup("Hat")] public Color HatColor;
        
        [BoxGroup("Head")] public Sprite HeadSprite;
        [BoxGroup("Head")] public Color HeadColor;
        
        [BoxGroup("HeadDecal")] public Sprite HeadDecalSprite;
        [BoxGroup("HeadDecal")] public Color HeadDecalColor;
        
        [BoxGroup("Body")] public Sprite BodySprite;
        [BoxGroup("Body")] public Color BodyColor;
        
        [BoxGroup("BodyDecal")] public Sprite BodyDecalSprite;
        [BoxGroup("BodyDecal")] public Color BodyDecalColor;
        
        [BoxGroup("Mask0")] public Sprite MaskSprite0;
        [BoxGroup("Mask0")] public Color MaskColor0;
        
        [BoxGroup("Mask1")] public Sprite MaskSprite1;
        [BoxGroup("Mask1")] public Color MaskColor1;
        
        [BoxGroup("Cloth")] public Sprite ClothSprite;
        [BoxGroup("Cloth")] public Color ClothColor;

        /// <summary>
        /// The hat, head and body renderers are required, while the decal, mask and cloth renderers
        /// are skipped when missing. InkInit follows each color write so that the ink component
        /// takes that color as its new base.
        /// </summary>
        public void Show(a3PawnPresentation a)
        {
            a.HatRenderer.sprite = HatSprite;
            a.HatRenderer.color = HatColor;
            a.HatRenderer.GetComponent<a3InkSpriterMkIIIRenderer>().InkInit();

            a.HeadRenderer.sprite = HeadSprite;
            a.HeadRenderer.color = HeadColor;
            a.HeadRenderer.GetComponent<a3InkSpriterMkIIIRenderer>().InkInit();

            if (a.HeadDecalRenderer)
            {
                a.HeadDecalRenderer.sprite = HeadDecalSprite;
                a.HeadDecalRenderer.color = HeadDecalColor;
                a.HeadDecalRenderer.GetComponent<a3InkSpriterMkIIIRenderer>().InkInit();
            }

            a.BodyRenderer.sprite = BodySprite;
            a.BodyRenderer.color = BodyColor;
            a.BodyRenderer.GetComponent<a3InkSpriterMkIIIRenderer>().InkInit();

            if (a.BodyDecalRenderer)
            {
                a.BodyDecalRenderer.sprite = BodyDecalSprite;
                a.BodyDecalRenderer.color = BodyDecalColor;
                a.BodyDecalRenderer.GetComponent<a3InkSpriterMkIIIRenderer>().InkInit();
            }

            if (a.MaskRenderer0)
            {
                a.MaskRenderer0.sprite = MaskSprite0;
                a.MaskRenderer0.color = MaskColor0;
                a.MaskRenderer0.GetComponent<a3InkSpriterMkIIIRenderer>().InkInit();
            }

            if (a.MaskRenderer1)
            {
                a.MaskRenderer1.sprite = MaskSprite1;
                a.MaskRenderer1.color = MaskColor1;
                a.MaskRenderer1.GetComponent<a3InkSpriterMkIIIRenderer>().InkInit();
            }

            if (a.ClothRenderer)
            {
                a.ClothRenderer.sprite = ClothSprite;
                a.ClothRenderer.color = ClothColor;
                a.ClothRenderer.GetComponent<a3InkSpriterMkIIIRenderer>().InkInit();
            }
        }

        /// <summary>
        /// Copies the current renderer state into this skin; when an optional renderer is missing,
        /// that part's stored values stay as they were.
        /// </summary>
        public void Modify(a3PawnPresentation a)
        {
            HatSprite = a.HatRenderer.sprite;
            HatColor = a.HatRenderer.color;

            HeadSprite = a.HeadRenderer.sprite;
            HeadColor = a.HeadRenderer.color;

            if (a.HeadDecalRenderer)
            {
                HeadDecalSprite = a.HeadDecalRenderer.sprite;
                HeadDecalColor = a.HeadDecalRenderer.color;
            }

            BodySprite = a.BodyRenderer.sprite;
            BodyColor = a.BodyRenderer.color;
            
            if (a.BodyDecalRenderer)
            {
                BodyDecalSprite = a.BodyDecalRenderer.sprite;
                BodyDecalColor = a.BodyDecalRenderer.color;
            }

            if (a.MaskRenderer0)
            {
                MaskSprite0 = a.MaskRenderer0.sprite;
                MaskColor0 = a.MaskRenderer0.color;
            }

            if (a.MaskRenderer1)
            {
                MaskSprite1 = a.MaskRenderer1.sprite;
                MaskColor1 = a.MaskRenderer1.color;
            }

            if (a.ClothRenderer)
            {
                ClothSprite = a.ClothRenderer.sprite;
                ClothColor = a.ClothRenderer.color;
            }
        }
    }
    
    public Skin Skin0;
    public Skin Skin1;
    public void ApplyAntiviral()
    {
        if (Antiviral)
        {
            Antiviral.gameObject.SetActive(MaskOn);
        }
    }

    public SpriteRenderer HatRenderer;
    public SpriteRenderer HeadRenderer;
    public SpriteRenderer HeadDecalRenderer;
    public SpriteRenderer BodyRenderer;
    public SpriteRenderer BodyDecalRenderer;
    public SpriteRenderer MaskRenderer0;
    public SpriteRenderer MaskRenderer1;
    public SpriteRenderer ClothRenderer;
    private a3FacePresentation FacePst;

    public Transform Antiviral;
    public Transform Hat;
    public Transform Head;
    public Transform Body;

    private a3InkSpriterMkIIIRenderer HatInk;
    private a3InkSpriterMkIIIRenderer HeadInk;
    private a3InkSpriterMkIIIRenderer BodyInk;

    private SpriteTrail.SpriteTrail[] SpriteTrails;

    /// <summary>
    /// Stays -1 until ApplySkin runs.
    /// </summary>
    private int currentSkinIndex = -1;


    public int CurrentSkinIndex
    {
        get { return currentSkinIndex; }
    }

    public Color TotalColorMultiplier = Color.white;



	/// <summary>
	/// Inspector buttons for editing skins: Show previews a skin on this pawn, and Modify saves the
	/// pawn's current sprites and colors into it.
	/// </summary>
	[HorizontalGroup("0"),Button("Show Skin 0", ButtonSizes.Medium), PropertyOrder(-1)]
	private void ApplySkin0()
	{
		Skin0.Show(this);
	}
	
	[HorizontalGroup("0"),Button("Modify Skin 0", ButtonSizes.Medium), PropertyOrder(-1)]
	private void TrackSkin0()
	{
		Skin0.Modify(this);
	}
	
	[HorizontalGroup("1"),Button("Show Skin 1", ButtonSizes.Medium), PropertyOrder(-1)]
	private void ApplySkin1()
	{
		Skin1.Show(this);
	}
	
	[HorizontalGroup("1"),Button("Modify Skin 1", ButtonSizes.Medium), PropertyOrder(-1)]
	private void TrackSkin1()
	{
		Skin1.Modify(this);
	}

	/// <summary>
	/// Any index other than 0 or 1 logs an error and shows nothing, but it is still stored as
	/// CurrentSkinIndex.
	/// </summary>
	public void ApplySkin(int index)
	{
		switch (index)
		{
			case 0:
				Skin0.Show(this);
				break;
			case 1:
				Skin1.Show(this);
				break;
			default:
				Debug.LogError("Error");
				break;
		}
		currentSkinIndex = index;
	}

	public a3FacePresentation FacePresentation => FacePst;

    private Animator Ator;
    public Animator Animator => Ator;

    private TimeScaleAnimator TSAtor;
    public TimeScaleAnimator TimeScaleAnimator => TSAtor;
    
    /// <summary>
    /// The paths are relative to this object, and Find gives null for any part that is missing.
    /// </summary>
    [ContextMenu("SetupInEditor")]
    public void SetupInEditor()
    {
        Hat = transform.Find("Pawn/Hat");
        Head = transform.Find("Pawn/Head");
        Body = transform.Find("Pawn/Body");
    }

    private Renderer[] renderers;
    public Renderer[] AllRenderer => renderers;

    /// <summary>
    /// Needs an Animator with a TimeScaleAnimator among the children and assigned hat, head and
    /// body renderers. SpriteTrails must be filled before EnableTrail, which loops over it, and
    /// inactive children are included in every search.
    /// </summary>
    private void Awake()
    {
        Ator = GetComponentInChildren<Animator>(true);
        TSAtor = Ator.GetComponent<TimeScaleAnimator>();
        HatInk = HatRenderer.GetComponentInChildren<a3InkSpriterMkIIIRenderer>(true);
        HeadInk = HeadRenderer.GetComponentInChildren<a3InkSpriterMkIIIRenderer>(true);
        BodyInk = BodyRenderer.GetComponentInChildren<a3InkSpriterMkIIIRenderer>(true);
        FacePst = GetComponentInChildren<a3FacePresentation>(true);
        SpriteTrails = GetComponentsInChildren<SpriteTrail.SpriteTrail>(true);
        EnableTrail(false);
        renderers = GetComponentsInChildren<Renderer>(true);
        ApplyAntiviral();
    }

    /// <summary>
    /// The spin is BodyRotateSpeed times BodyRotate degrees per second; with BodyRotate at 1 and a
    /// 0.25 s step the angle moves by -180. The % keeps the sign, so the angle stays between -360
    /// and 360.
    /// </summary>
    void Update()
    {
        BodyRotation += BodyRotateSpeed * BodyRotate * TimeScaleTree.GeneralDeltaTime;
        BodyRotation %= 360;
        BodyRenderer.transform.localRotation = Quaternion.Euler(0f, 0f, BodyRotation);

		// Each ink's whole Multiplier, alpha included, is overwritten every frame, so any other
		// tint set on these three inks lasts only until this runs again.
		HatInk.SetMultiplier(TotalColorMultiplier);
		HeadInk.SetMultiplier(TotalColorMultiplier);
		BodyInk.SetMultiplier(TotalColorMultiplier);
        
		FacePst.SetMultiplier(TotalColorMultiplier);
    }

    private bool bFaceLeftOrRight = false;

    public bool FaceLeftOrRight => bFaceLeftOrRight;
    
    /// 這段是為了讓角色被打到可以朝另一個方向。
    public void RotatePawn(bool FaceLeft, bool resetX)
    {
        // Facing back turns the pawn 180 degrees about Y, which mirrors its sprites, and the draw
        // orders are then set again.
        transform.rotation = Quaternion.LookRotation(FaceLeft ? Vector3.back : Vector3.forward, Vector3.up);
        bFaceLeftOrRight = FaceLeft;
        RefreshSortingLayer();
    }

    /// <summary>
    /// Only the hat, head and body inks are switched; with shaking off they stop advancing their
    /// blend.
    /// </summary>
    public void EnableInkShake(bool enable)
    {
        HatInk.InkShake = enable;
        HeadInk.InkShake = enable;
        BodyInk.InkShake = enable;
    }
    
    float BodyRotation;
    
    private float BodyRotate;

    private const float BodyRotateSpeed = -720f;
    
    /// <summary>
    /// This value multiplies BodyRotateSpeed: 0 stops the spin and leaves the body at its current
    /// angle, and a negative value reverses the direction.
    /// </summary>
    public void SetBodyRotate(float speed)
    {
        BodyRotate = speed;
    }

    public void EnableTrail(bool active)
    {
        for (int i = 0; i < SpriteTrails.Length; i++)
        {
            if(active)
                SpriteTrails[i].EnableTrailGenerator();
            else
                SpriteTrails[i].DisableTrailGenerator();
        }
    }

    /// <summary>
    /// Shows the cloth part (e.g. during a dash) or hides it again.
    /// </summary>
    public void SetCloth(bool show)
    {
        if (ClothRenderer)
        {
            ClothRenderer.enabled = show;
        }
    }

    /// <summary>
    /// Hides the pawn's weapon graphics (while an effect stands in for it) or shows them again.
    /// </summary>
    public void HideWeapon(bool hide)
    {
        // Needs a garterexPawn on this object or a parent, and it deactivates the whole weapon
        // renderer object rather than only disabling the renderer.
        GetComponentInParent<garterexPawn>().Weapon.WeaponRenderer.gameObject.SetActive(!hide);
    }

    public void Die()
    {
        // Deactivating stops Update, so the spin and tint updates stop as well.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shiver wins over justWorked: with shiver, ShiverRatio is 1 and the Shiver ink types are
    /// used; otherwise ShiverRatio is 0 and justWorked picks the Worked types or plain Head and
    /// Body. The ink type decides which setting drives the wobble.
    /// </summary>
    public void SetCharacterMat(float overworked, bool shiver, bool justWorked)
    {
        Animator.SetFloat("OverworkedRatio", overworked);
        if (shiver)
        {
            Animator.SetFloat("ShiverRatio", 1f);
            BodyInk.SpriteType = a3InkSpriterMkIIIRenderer.InkSpriteType.BodyShiver;
            HeadInk.SpriteType = a3InkSpriterMkIIIRenderer.InkSpriteType.HeadShiver;
        }
        else
        {
            Animator.SetFloat("ShiverRatio", 0f);

            if (justWorked)
            {
                BodyInk.SpriteType = a3InkSpriterMkIIIRenderer.InkSpriteType.BodyWorked;
                HeadInk.SpriteType = a3InkSpriterMkIIIRenderer.InkSpriteType.HeadWorked;
            }
            else
            {
                BodyInk.SpriteType = a3InkSpriterMkIIIRenderer.InkSpriteType.Body;
                HeadInk.SpriteType = a3InkSpriterMkIIIRenderer.InkSpriteType.Head;
            }
               
        }
    }

    /// <summary>
    /// Sets a fixed draw order from back to front: body -2, body decal -1, head 1, face 2, head
    /// decal 3, hat and masks 4. The cloth renderer keeps its own order.
    /// </summary>
    [ContextMenu("RefreshSortingLayer")]
    private void RefreshSortingLayer()
    {
        if (HatRenderer)
        {
            HatRenderer.sortingOrder = 4;
        }

        if (MaskRenderer0)
        {
            MaskRenderer0.sortingOrder = 4;
        }
        if (MaskRenderer1)
        {
            MaskRenderer1.sortingOrder = 4;
        }

        if (HeadRenderer)
        {
            HeadRenderer.sortingOrder = 1;
        }

        if (HeadDecalRenderer)
        {
            HeadDecalRenderer.sortingOrder = 3;
        }

        if (FacePst)
        {
            FacePst.SetLayer(2);
        }

        if (BodyRenderer)
        {
            BodyRenderer.sortingOrder = -2;
        }

        if (BodyDecalRenderer)
        {
            BodyDecalRenderer.sortingOrder = -1;
        }
    }
}
