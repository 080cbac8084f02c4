/*
 * Controls the HUD canvas as a singleton that owns the UI camera and canvas scaler. It creates and
 * tracks aim cursors and builds a platform-specific pause panel on demand. It also drives the
 * name, ping, timeout, version and rival-tip labels. Awake publishes the instance and caches the
 * camera and scaler, and cursors call ViewportToWorldPoint through Instance, so they depend on
 * that. Destroyed cursors are pruned from the list only when a new cursor is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class garterexHUDManager : MonoBehaviour
{
    public GameObject Menu;

    private static garterexHUDManager instance;

    public a3HUDLoading Loading;

    public garterexPausePanel PausePanelPrefab;
    public garterexPausePanel SwitchPausePanelPrefab;
    private garterexPausePanel pausePanel;

    public GameObject CursorPrefab;

    public GameObject Restarting;

    public garterexEmailPanel EmailPanel;

    public garterexThanksPanel ThanksPanel;

    public Text Version;
    public Text LeftPlayer;
    public Text RightPlayer;

    public Text LeftPing;
    public Text RightPing;

    public Transform RivalInteractTip;

    public static garterexHUDManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// The first call builds the panel as an inactive child of this canvas, and later calls return
    /// that same panel. Steam and WeGame share one prefab, Switch uses another, and any other
    /// platform value throws ArgumentOutOfRangeException.
    /// </summary>
    public garterexPausePanel GetPausePanel()
    {
        if (!pausePanel)
        {
            switch (garterexMultiPlatformManager.CurrentPlatform)
            {
                case garterexMultiPlatformManager.Platform.Steam:
                case garterexMultiPlatformManager.Platform.WeGame:
                    pausePanel = Instantiate(PausePanelPrefab, transform);
                    break;
                case garterexMultiPlatformManager.Platform.Switch:
                    pausePanel = Instantiate(SwitchPausePanelPrefab, transform);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            pausePanel.gameObject.SetActive(false);
        }

        return pausePanel;
    }

    private void Awake()
    {
        instance = this;
        // Requires a Canvas on this object with a world camera assigned; ViewportToWorldPoint and
        // SetTargetTexture use it.
        uiCamera = GetComponent<Canvas>().worldCamera;
        canvasScaler = GetComponent<CanvasScaler>();

        Version.text = Application.version;

        Menu.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Only the Image is toggled, so hidden cursors keep moving and fading. Destroyed cursors fail
    /// Unity's null check and are skipped.
    /// </summary>
    public void SetCursorsVisible(bool visible)
    {
        foreach (garterexHUDCursor c in cursors)
        {
            if (c)
            {
                c.Image.enabled = visible;
            }
        }
    }

    public garterexHUDCursor CreateCursor(garterexPawn pawn)
    {
        garterexHUDCursor cursor = Instantiate(CursorPrefab).GetComponent<garterexHUDCursor>();
        cursor.SetPawn(pawn);
        cursor.transform.SetParent(transform);
        // Walks backward so RemoveAt never shifts entries still to be visited, dropping cursors
        // whose objects were destroyed.
        for (int i = cursors.Count - 1; i >= 0; --i)
        {
            if (!cursors[i])
            {
                cursors.RemoveAt(i);
            }
        }
        cursors.Add(cursor);
        return cursor;
    }

    public Vector3 ViewportToWorldPoint(Vector3 viewportPoint)
    {
        // Maps a battle-camera viewport point onto the HUD canvas; used by each cursor every
        // frame.
        return uiCamera.ViewportToWorldPoint(viewportPoint);
    }

    public void SetTargetTexture(RenderTexture texture)
    {
        if (uiCamera.targetTexture != texture)
        {
            uiCamera.targetTexture = texture;
        }
    }

    public void SetScaleFactor(float scaleFactor)
    {
        canvasScaler.scaleFactor = scaleFactor;
    }

    /// <summary>
    /// A null or empty name hides the label. The activeSelf checks skip SetActive calls that would
    /// change nothing.
    /// </summary>
    public void SetPlayerName(bool left, string playerName)
    {
        Text text = left ? LeftPlayer : RightPlayer;
        text.text = playerName;
        if (string.IsNullOrEmpty(playerName))
        {
            if (text.gameObject.activeSelf)
            {
                text.gameObject.SetActive(false);
            }
        }
        else if (!text.gameObject.activeSelf)
        {
            text.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Ping is in seconds: 0.0456 becomes (int)45.6 = 45 and shows "45 ms ". A positive value shows
    /// the label, a negative value hides it, and exactly zero leaves it as it is. The text is
    /// written even while hidden, and the color resets to the translucent white that SetTimeout
    /// tints red.
    /// </summary>
    public void SetPing(bool left, float ping)
    {
        Text text = left ? LeftPing : RightPing;
        if (ping > 0 && !text.gameObject.activeSelf)
        {
            text.gameObject.SetActive(true);
        }
        if (ping < 0 && text.gameObject.activeSelf)
        {
            text.gameObject.SetActive(false);
        }
        int pingMS = (int)(ping * 1000);
        text.text = string.Format("{0} ms ", pingMS);
        text.color = new Color(1, 1, 1, 0.5f);
    }

    /// <summary>
    /// Reuses the ping label and prints percent as given, so 12.5 shows "time out 12.5%".
    /// Visibility is unchanged, so the text appears only if an earlier SetPing activated the label.
    /// </summary>
    public void SetTimeout(bool left, float percent)
    {
        Text text = left ? LeftPing : RightPing;
        text.text = "time out " + $"{percent}%";
        text.color = new Color(1, 0.25f, 0.25f, 0.5f);
    }

    public void SetRivalInteractTipVisible(bool visible)
    {
        RivalInteractTip.gameObject.SetActive(visible);
    }

    public void SetVersionVisible(bool visible)
    {
        Version.gameObject.SetActive(visible);
    }

    private List<garterexHUDCursor> cursors = new List<garterexHUDCursor>();
    private Camera uiCamera;
    private CanvasScaler canvasScaler;
}
