/*
 * Tints a weapon's ink renderer by yin/yang state and by the connected pawn's skin. When the state
 * flips it plays a white or black particle burst. Awake resolves the weapon and its renderer, and
 * Start applies the skin-0 yin color. Update recomputes the color each frame only while the weapon
 * has a connected pawn.
 */
using UnityEngine;

public class garterexHalf : MonoBehaviour
{
    public ParticleSystem BlackPs;
    public ParticleSystem WhitePs;
    public Color YangColor0 = Color.white;
    public Color YinColor0 = new Color(0.4f, 0.4f, 0.4f, 1f);
    public Color YangColor1 = Color.white;
    public Color YinColor1 = new Color(0.4f, 0.4f, 0.4f, 1f);

    private bool isYang;
    private garterexWeapon weapon;
    private a3InkSpriterMkIIIRenderer weaponRenderer;

    public void SetYang(bool yang)
    {
        // Repeated calls with the same value play no burst. Because isYang starts false, an
        // initial SetYang(false) plays nothing.
        if (isYang != yang)
        {
            isYang = yang;
            if (isYang)
            {
                WhitePs.Play();
            }
            else
            {
                BlackPs.Play();
            }
        }
    }

    void Awake()
    {
        weapon = GetComponent<garterexWeapon>();
        weaponRenderer = weapon.WeaponRenderer.GetComponent<a3InkSpriterMkIIIRenderer>();
    }

    void Start()
    {
        weaponRenderer.SetMultiplier(YinColor0);
    }

    void Update()
    {
        if (weapon.ConnectPawn)
        {
            RefreshColor();
        }
    }

    private void RefreshColor()
    {
        Color color = GetCurrentColor();
        weaponRenderer.SetMultiplier(color);
    }

    private Color GetCurrentColor()
    {
        int skin = weapon.ConnectPawn.Presentation.CurrentSkinIndex;
        Color result;
        // Skin 0 uses the first color pair, and every other skin index shares the second.
        if (skin == 0)
        {
            result = isYang ? YangColor0 : YinColor0;
        }
        else
        {
            result = isYang ? YangColor1 : YinColor1;
        }
        return result;
    }
}
