/*
 * Renders the game at a capped, fixed-aspect resolution into a RenderTexture shown on a RawImage.
 * OnEnable builds the texture. Update checks the screen size about once a second and rebuilds the
 * texture when it changes. Every frame it also points the HUD and battle camera at the current
 * texture. A rebuild also sets the HUD scale factor from the texture size. OnDisable releases the
 * texture, resets both targets to null and hides the images.
 */
using UnityEngine;
using UnityEngine.UI;

public class garterexFixResolutionCanvas : MonoBehaviour
{
    private static garterexFixResolutionCanvas _instance;

    public static garterexFixResolutionCanvas Instance
    {
        get { return _instance; }
    }

    public int ResolutionX = 1280;
    public int ResolutionY = 720;

    public RenderTexture Rt;
    public Image BlackImage;
    public RawImage ScreenImage;

    private int _screenWidth;
    private int _screenHeight;

    /// <summary>
    /// Seconds left before the next screen-size check.
    /// </summary>
    private float _updateClock;
    private const float UpdateClockMax = 1.0f;

    private void Awake()
    {
        _instance = this;
    }

    private void Update()
    {
        // The check runs when the clock reaches 0. The stored size starts at 0×0, so the first
        // Update after OnEnable always rebuilds once more.
        if (_updateClock <= 0)
        {
            _updateClock = UpdateClockMax;
            if (Screen.width != _screenWidth || Screen.height != _screenHeight)
            {
                _screenWidth = Screen.width;
                _screenHeight = Screen.height;
                ResetResolutionToLofiAndFixed();
            }
        }
        else
        {
            _updateClock -= Time.deltaTime;
        }

        if (garterexHUDManager.Instance)
        {
            // Set again every frame so that a HUD or camera created later, or a rebuilt Rt, is
            // picked up.
            garterexHUDManager.Instance.SetTargetTexture(Rt);
        }

        //强行让相机渲染到RenderTexture
        if (garterexBattleCamera.Instance)
        {
            garterexBattleCamera.Instance.SetTargetTexture(Rt);
        }
    }

    private void OnEnable()
    {
        ResetResolutionToLofiAndFixed();

        BlackImage.gameObject.SetActive(true);
        ScreenImage.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        if (Rt != null)
        {
            Rt.Release();
            Destroy(Rt);
            Rt = null;
        }

        if (garterexHUDManager.Instance)
        {
            garterexHUDManager.Instance.SetTargetTexture(null);
        }

        //强行让相机渲染到RenderTexture
        if (garterexBattleCamera.Instance)
        {
            garterexBattleCamera.Instance.SetTargetTexture(null);
        }

        BlackImage.gameObject.SetActive(false);
        ScreenImage.gameObject.SetActive(false);
    }

    public void ResetResolutionToLofiAndFixed(FilterMode filerMode = FilterMode.Bilinear)
    {
        int rtWidth, rtHeight;
        var screenRate = 1.0f * Screen.width / Screen.height;
        var originalRate = 1.0f * ResolutionX / ResolutionY;
        // A wider screen is fitted by height. At 2560×1080 the ratio is 2.37, above 1.78, so
        // height is min(1080, 720) = 720 and width is round(720 × 1.778) = 1280, with HUD scale
        // 1.0. A narrower or equal screen is fitted by width. At 1024×768, width is 1024 and
        // height is round(1024 / 1.778) = 576, with HUD scale 576 / 720 = 0.8.
        if (screenRate > originalRate)
        {
            rtHeight = Mathf.Min(Screen.height, ResolutionY);
            rtWidth = Mathf.RoundToInt(rtHeight * originalRate);
            if (garterexHUDManager.Instance)
            {
                // The scale divisor is a fixed 1280, not ResolutionX, and the other branch divides
                // by a fixed 720.
                garterexHUDManager.Instance.SetScaleFactor(1.0f * rtWidth / 1280f);
            }
        }
        else
        {
            rtWidth = Mathf.Min(Screen.width, ResolutionX);
            rtHeight = Mathf.RoundToInt(rtWidth / originalRate);
            if (garterexHUDManager.Instance)
            {
                garterexHUDManager.Instance.SetScaleFactor(1.0f * rtHeight / 720f);
            }
        }

        // The old texture is released and destroyed before the new one replaces it, so each
        // rebuild gives up the previous texture's memory.
        if (Rt != null)
        {
            Rt.Release();
            Destroy(Rt);
            Rt = null;
        }
        // Uses a 24-bit depth buffer with mipmaps off. The texture is shown through ScreenImage.
        Rt = new RenderTexture(rtWidth, rtHeight, 24);
        Rt.filterMode = filerMode;
        Rt.useMipMap = false;
        ScreenImage.texture = Rt;
    }
}
