/*
 * Provides developer hotkeys and an on-screen debug overlay. Each frame Update reads function keys
 * while the event manager's Lock is lifted. Those keys change pawn stats, open the pause menu or
 * toggle the network debug panel. OnGUI draws a toggle button, platform debug info and the current
 * game state of the networked pawns. The hotkeys also work in exhibition mode, while the overlay
 * appears only in the editor and development builds.
 */
using System.Linq;
using UnityEngine;

public class a3DebugPanel : MonoBehaviour
{
    private garterexFixResolutionCanvas m_Canvas;

    public bool ShowDebugInfo;

    // Use this for initialization
    private void Awake()
    {
        m_Canvas = FindObjectOfType<garterexFixResolutionCanvas>();
    }

    // Update is called once per frame
    private void Update()
    {
        // In a release build without exhibition mode this whole block is skipped, including both
        // writes to Lock.
        if (Application.isEditor || Debug.isDebugBuild || garterexBoot.ExhibitionModeOn)
        {
            // Lock is cleared while the keys are handled and set to true afterward, so after this
            // block it is true whatever its earlier value was.
            garterexEventManager.Instance.Lock = false;
            // Holding LeftAlt suppresses every hotkey below.
            if (!Input.GetKey(KeyCode.LeftAlt))
            {
                if (Input.GetKeyDown(KeyCode.F1))
                {
                    var pawns = Object.FindObjectsOfType<garterexPawn>();
                    foreach (garterexPawn pawn in pawns)
                    {
                        pawn.NumericalComp.CurrentHp = pawn.NumericalComp.MaxHp;
                    }
                }

                if (Input.GetKeyDown(KeyCode.F2))
                {
                    var pawns = Object.FindObjectsOfType<garterexPawn>();
                    foreach (garterexPawn pawn in pawns)
                    {
                        // MP is refilled to the sum of all entries in MpTiers rather than to a
                        // single maximum field.
                        pawn.NumericalComp.CurrentMp = pawn.MpTiers.Sum();
                    }
                }

                if (Input.GetKeyDown(KeyCode.F3))
                {
                    var pawns = Object.FindObjectsOfType<garterexPawn>();
                    foreach (garterexPawn pawn in pawns)
                    {
                        pawn.NumericalComp.CurrentUlt = pawn.NumericalComp.MaxUlt;
                    }
                }

                if (Input.GetKeyDown(KeyCode.F5))
                {
                    // Opens the pause panel, then calls ButtonMessage_ReturnToMenu on its
                    // GameObject by name through SendMessage.
                    garterexHUDManager.Instance.GetPausePanel().ShowPanel(() => { });
                    garterexHUDManager.Instance.GetPausePanel().gameObject.SendMessage("ButtonMessage_ReturnToMenu");
                }

                if (Input.GetKeyDown(KeyCode.F7))
                {
                    p2pNetEntityManager.GetNetDebugPanel().enabled = !p2pNetEntityManager.GetNetDebugPanel().enabled;
                }
            }

            garterexEventManager.Instance.Lock = true;
        }
    }

    private bool m_IsVisible = true;

    void OnGUI()
    {
        // Unlike the hotkeys, the overlay is not drawn in exhibition mode.
        if (Application.isEditor || Debug.isDebugBuild)
        {
            // A 30x20 "D" button centered on the top edge; on a 1920-wide screen its left edge is
            // at 960 - 15 = 945.
            if (GUI.Button(
                    new Rect(Screen.width * 0.5f - 15, 0, 30, 20),
                    "D"))
            {
                m_IsVisible = !m_IsVisible;
            }

            if (!m_IsVisible)
                return;
            garterexMultiPlatformManager.ShowPlatformDebugInfo();

            GUILayout.BeginHorizontal();
            // Pawn boxes are drawn only while a p2pNetEntityManager instance exists, and a missing
            // pawn skips its box, so the row may hold fewer than four.
            if (p2pNetEntityManager.Instance)
            {
                var p = p2pNetEntityManager.GetLeftFirstPawn();
                var p2 = p2pNetEntityManager.GetLeftSecondPawn();
                var p3 = p2pNetEntityManager.GetRightFirstPawn();
                var p4 = p2pNetEntityManager.GetRightSecondPawn();
                if (p)
                {
                    GUILayout.Box(p.CurrentGameState.ToString());
                }

                if (p2)
                {
                    GUILayout.Box(p2.CurrentGameState.ToString());
                }

                if (p3)
                {
                    GUILayout.Box(p3.CurrentGameState.ToString());
                }

                if (p4)
                {
                    GUILayout.Box(p4.CurrentGameState.ToString());
                }
            }

            GUILayout.EndHorizontal();
        }
    }
}
