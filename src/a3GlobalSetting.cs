/*
 * Keeps shared ink-sprite and color settings on one scene object, reachable through the static
 * Instance. Each frame it pushes the distortion texture, the distortion scale, the background
 * pattern and a slowly rising UV time to global shader properties. ExecuteInEditMode makes these
 * pushes run in the editor as well.
 */
using System;
using UnityEngine;

#pragma warning disable 649

[ExecuteInEditMode]
public class a3GlobalSetting : MonoBehaviour
{
    [Serializable]
    public class InkSpriteSetting
    {
        /// <summary>
        /// The Range attributes limit the inspector sliders only; values assigned from code are not
        /// clamped.
        /// </summary>
        [Range(0.01f, 0.5f)] public float InkFadeCycle = 0.1f;
        [Range(0f, 0.3f)] public float DistortionStrength = 0.075f;
        [Range(0f, 2f)] public float Tilling = 1f;
    }

    public Texture2D InkSpriteDistortionTexture;
    public InkSpriteSetting Head;
    public InkSpriteSetting Body;
    public InkSpriteSetting Hat;
    public InkSpriteSetting Weapon;
    public InkSpriteSetting Shadow;
    public InkSpriteSetting Select;
    public InkSpriteSetting StartWord;
    public InkSpriteSetting HeadShiver;
    public InkSpriteSetting BodyShiver;

    public InkSpriteSetting HeadWorked;
    public InkSpriteSetting BodyWorked;

    public float InkSpriteDistortionTextureScale = 1f;

    public Color P1Color;
    public Color P2Color;

    public Texture BasePatternTexture;

    public static a3GlobalSetting Instance
    {
        get { return m_StaticInstance; }
    }

    private static a3GlobalSetting m_StaticInstance;

    void Awake()
    {
        // Each Awake overwrites the instance, so if several of these objects exist, the last one
        // to wake wins.
        m_StaticInstance = this;
    }

    void Start()
    {
    }

    private void OnEnable()
    {
    }

    void Update()
    {
        Shader.SetGlobalTexture("_GlobalDistortion", InkSpriteDistortionTexture);
        Shader.SetGlobalFloat("_GlobalDistortionScale", InkSpriteDistortionTextureScale);

        Shader.SetGlobalTexture("_BackgroundTexture", BasePatternTexture);

        // Scaled by 0.015, so 100 seconds of general time give a UV time of 1.5.
        Shader.SetGlobalFloat("_StaticInkUvTime", TimeScaleTree.GeneralTimeSinceLoad * 0.015f);
    }
}
