/*
 * Shows one of four face objects chosen from two layered states. Layer 1 (Sad or Bland) overrides
 * layer 0 (Fine or Angry) whenever it is not None. Each layer can be given a duration, measured on
 * TimeScaleTree.GeneralTimeSinceLoad, after which Update resets it. LateUpdate then activates only
 * the chosen face, and Update tints every child SpriteRenderer by Multiplier.
 */
using UnityEngine;

public class a3FacePresentation : MonoBehaviour
{
    public enum PawnFaceTypeLayer0
    {
        Fine = 0,
        Angry = 1,
    }

    public enum PawnFaceTypeLayer1
    {
        None = 0,
        Sad = 1,
        Bland = 2,
    }

    public UnityEngine.Color Multiplier = UnityEngine.Color.white;
    private PawnFaceTypeLayer0 FaceLayer0;
    private float m_FaceLayer0Time;
    private float m_FaceLayer0Duration;

    private PawnFaceTypeLayer1 FaceLayer1;
    private float m_FaceLayer1Time;
    private float m_FaceLayer1Duration;

    public GameObject FaceFine;
    public GameObject FaceSad;
    public GameObject FaceAngry;
    public GameObject FaceBland;

    private GameObject[] m_Faces;

    private SpriteRenderer[] m_FaceRenderers;
    private Color[] m_InitialColor;

    private void Awake()
    {
        // ShowOnly compares these entries by reference, so their order does not affect which face
        // is shown.
        m_Faces = new[] { FaceFine, FaceSad, FaceAngry, FaceBland };
        // Passing true includes inactive children, so hidden faces are tinted and sorted too.
        // Their starting colors are captured once so that tinting does not compound.
        m_FaceRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        m_InitialColor = new Color[m_FaceRenderers.Length];
        for (int i = 0; i < m_InitialColor.Length; i++)
        {
            m_InitialColor[i] = m_FaceRenderers[i].color;
        }
    }

    private void Update()
    {
        // A duration of 0 or below, as with the default -1, keeps the face until it is set again.
        // For example, SetFaceLayer0(Angry, 2) at time 10 reverts to Fine once the time passes 12.
        if (m_FaceLayer0Duration > 0f && FaceLayer0 != PawnFaceTypeLayer0.Fine &&
            TimeScaleTree.GeneralTimeSinceLoad - m_FaceLayer0Time > m_FaceLayer0Duration)
        {
            FaceLayer0 = PawnFaceTypeLayer0.Fine;
        }

        if (m_FaceLayer1Duration > 0f && FaceLayer1 != PawnFaceTypeLayer1.None &&
            TimeScaleTree.GeneralTimeSinceLoad - m_FaceLayer1Time > m_FaceLayer1Duration)
        {
            FaceLayer1 = PawnFaceTypeLayer1.None;
        }

        for (int i = 0; i < m_FaceRenderers.Length; i++)
        {
            // Each frame starts from the stored color. A white sprite with a Multiplier of (1,
            // 0.5, 0.5, 1) stays at (1, 0.5, 0.5, 1) every frame instead of darkening further.
            m_FaceRenderers[i].color = m_InitialColor[i] * Multiplier;
        }
    }

    private void LateUpdate()
    {
        // Runs after Update, so a layer that expired this frame is already reset before the face
        // is chosen.
        if (FaceLayer1 == PawnFaceTypeLayer1.None)
        {
            switch (FaceLayer0)
            {
                case PawnFaceTypeLayer0.Fine:
                    ShowOnly(m_Faces, FaceFine);
                    break;
                case PawnFaceTypeLayer0.Angry:
                    ShowOnly(m_Faces, FaceAngry);
                    break;
                default:
                    // Reached only if FaceLayer0 holds a value outside the enum.
                    throw new System.ArgumentOutOfRangeException("type", FaceLayer0, null);
            }

            return;
        }

        if (FaceLayer1 == PawnFaceTypeLayer1.Sad)
        {
            ShowOnly(m_Faces, FaceSad);
            return;
        }

        if (FaceLayer1 == PawnFaceTypeLayer1.Bland)
        {
            ShowOnly(m_Faces, FaceBland);
            return;
        }
    }

    public void SetLayer(int layer)
    {
        for (int i = 0; i < m_FaceRenderers.Length; i++)
        {
            // Applies the same sorting order to every child sprite renderer, inactive faces
            // included.
            m_FaceRenderers[i].sortingOrder = layer;
        }
    }

    public void SetFaceLayer0(PawnFaceTypeLayer0 type, float duration = -1f)
    {
        m_FaceLayer0Time = TimeScaleTree.GeneralTimeSinceLoad;
        m_FaceLayer0Duration = duration;
        FaceLayer0 = type;
    }

    public void SetFaceLayer1(PawnFaceTypeLayer1 type, float duration = -1f)
    {
        m_FaceLayer1Time = TimeScaleTree.GeneralTimeSinceLoad;
        m_FaceLayer1Duration = duration;
        FaceLayer1 = type;
    }

    private static void SetActive(GameObject o, bool active)
    {
        // Calls SetActive only when the state would actually change.
        if (o.activeSelf != active) o.SetActive(active);
    }

    private static void ShowOnly(GameObject[] faces, GameObject shownFace)
    {
        for (int i = 0; i < faces.Length; i++)
        {
            if (faces[i] == shownFace)
            {
                SetActive(faces[i], true);
            }
            else
            {
                SetActive(faces[i], false);
            }
        }
    }

    public void SetMultiplier(Color color)
    {
        Multiplier = color;
    }
}
