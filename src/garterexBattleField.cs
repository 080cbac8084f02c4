/*
 * Blends sprite tint presets for a battlefield and writes the result to its child SpriteRenderers
 * and to a global shader colour. Inspector buttons capture the current child sprite colours into
 * the Morning, Afternoon or Night scheme (Take), or write a scheme back to the sprites (Apply). At
 * Start a private copy of Morning becomes CurrentColorScheme. Each Update blends Morning toward
 * Afternoon, blends that result toward Night using the two Valve fields, and applies it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class garterexBattleField : MonoBehaviour
{
    /// <summary>
    /// The property ID is cached once, so SetGlobalColor does not look up the name every frame.
    /// </summary>
    private static readonly int _PawnAmbientColor = Shader.PropertyToID("_PawnAmbientColor"); 
        
    public ColorScheme Morning;
    public ColorScheme Afternoon;
    public ColorScheme Night;

    /// <summary>
    /// Working scheme that Lerp rewrites every frame. Its Pair objects are separate from Morning's,
    /// so blending never alters the preset.
    /// </summary>
    public ColorScheme CurrentColorScheme;

    /// <summary>
    /// Blend weights for Morning to Afternoon and for day to Night. Color.Lerp clamps them to 0..1.
    /// </summary>
    public float Valve_DayAndNight;
    public float Valve_MorningAndAfternoon;

    [System.Serializable]
    public class ColorScheme
    {
        public string Name;
        public Color PawnAmbientColor;
        public List<Pair> RendererAndColor;

        /// <summary>
        /// Copies the ambient colour and builds a new Pair for each entry, so later writes do not
        /// reach the source. Name is not copied.
        /// </summary>
        public void Init(ColorScheme more)
        {
            PawnAmbientColor = more.PawnAmbientColor;
            RendererAndColor = new List<Pair>();
            foreach (var item in more.RendererAndColor)
            {
                Pair pair = new Pair();
                pair.Renderer = item.Renderer;
                pair.Color = item.Color;
                RendererAndColor.Add(pair);
            }
        }
    }

    [System.Serializable]
    public class Pair
    {
        public SpriteRenderer Renderer;
        public Color Color;
    }


    [Sirenix.OdinInspector.HorizontalGroup("Morning")]
    [Sirenix.OdinInspector.Button]
    private void Morning_Take()
    {
        Take(Morning);
    }

    [Sirenix.OdinInspector.HorizontalGroup("Morning")]
    [Sirenix.OdinInspector.Button]
    private void Morning_Apply()
    {
        Apply(Morning);
    }

    [Sirenix.OdinInspector.HorizontalGroup("Afternoon")]
    [Sirenix.OdinInspector.Button]
    private void Afternoon_Take()
    {
        Take(Afternoon);
    }

    [Sirenix.OdinInspector.HorizontalGroup("Afternoon")]
    [Sirenix.OdinInspector.Button]
    private void Afternoon_Apply()
    {
        Apply(Afternoon);
    }

    [Sirenix.OdinInspector.HorizontalGroup("Night")]
    [Sirenix.OdinInspector.Button]
    private void Night_Take()
    {
        Take(Night);
    }

    [Sirenix.OdinInspector.HorizontalGroup("Night")]
    [Sirenix.OdinInspector.Button]
    private void Night_Apply()
    {
        Apply(Night);
    }



    /// <summary>
    /// Replaces the scheme's list with one entry per SpriteRenderer on this object and its
    /// children, holding the colour each one has right now.
    /// </summary>
    void Take(ColorScheme c)
    {
        SpriteRenderer[] all = GetComponentsInChildren<SpriteRenderer>();
        List<Pair> pairs = new List<Pair>();
        foreach (var item in all)
        {
            Pair p = new Pair();
            p.Renderer = item;
            p.Color = item.color;
            pairs.Add(p);
        }

        c.RendererAndColor = pairs;
    }


    void Start()
    {
        // Start works on a copy of Morning so the per-frame blending leaves the Morning preset
        // intact.
        CurrentColorScheme = new ColorScheme();
        CurrentColorScheme.Init(Morning);
        Apply(CurrentColorScheme);
    }




    void Update()
    {
        // Worked example: a red channel of 1 in Morning, 0.5 in Afternoon and 0 in Night, with
        // both valves at 0.5. The first call gives 0.75 and the second gives 0.375.
        Lerp(Morning, Afternoon, Valve_MorningAndAfternoon, CurrentColorScheme);
        // Passing CurrentColorScheme as both source and output works because each pair's source
        // colour is read before that same pair is overwritten.
        Lerp(CurrentColorScheme, Night, Valve_DayAndNight, CurrentColorScheme);

        Apply(CurrentColorScheme);
    }

    private void Lerp(ColorScheme a, ColorScheme b, float f, ColorScheme o)
    {
        o.PawnAmbientColor = Color.Lerp(a.PawnAmbientColor, b.PawnAmbientColor, f);
        // Only renderers already in the output scheme are updated, matched by reference. A
        // renderer missing from either source keeps its previous colour.
        foreach (var item in o.RendererAndColor)
        {
            Pair a1 = a.RendererAndColor.FirstOrDefault(i => i.Renderer == item.Renderer);
            Pair b1 = b.RendererAndColor.FirstOrDefault(i => i.Renderer == item.Renderer);
            if (a1 == null || b1 == null)
            {
                continue;
            }
            item.Color = Color.Lerp(a1.Color, b1.Color, f);
        }
    }

    void Apply(ColorScheme c)
    {
        foreach (var item in c.RendererAndColor)
        {
            item.Renderer.color = item.Color;
        }

        Shader.SetGlobalColor(_PawnAmbientColor, c.PawnAmbientColor);
    }
}
