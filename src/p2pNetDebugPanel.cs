/*
 * Shows a one-line text readout of the network entity manager: both selectors, pawn slots 0 to 3
 * with name and game state, and WanGod, rebuilt each frame while enabled and blanked once
 * disabled. Create puts it on an object that survives scene loads and leaves it off, so something
 * else must enable it.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary> 網路除錯面板：開啟時列出 p2pNetEntityManager 持有的網路物件 (F7) </summary>
public class p2pNetDebugPanel : MonoBehaviour
{
    private Text m_Text;

    public static p2pNetDebugPanel Create()
    {
        var go = new GameObject("NetDebugPanel");
        DontDestroyOnLoad(go);
        var panel = go.AddComponent<p2pNetDebugPanel>();
        // AddComponent has already run Awake and OnEnable, so turning the panel off here runs
        // OnDisable at once, which needs the Text that Awake made.
        panel.enabled = false;
        return panel;
    }

    private void Awake()
    {
        gameObject.AddComponent<Canvas>();
        m_Text = gameObject.AddComponent<Text>();
        m_Text.font = garterexLocalizationCenter.Instance.GetFont();
    }

    private void Update()
    {
        var sb = new StringBuilder();
        if (p2pNetEntityManager.Instance)
        {
            sb.AppendFormat("Selector L: {0} R: {1}", Name(p2pNetEntityManager.GetLeftSelector()), Name(p2pNetEntityManager.GetRightSelector()));
            for (int i = 0; i < 4; i++)
            {
                var pawn = p2pNetEntityManager.GetPawnByCanonicalIndex(i);
                sb.AppendFormat(" | Pawn{0}: {1}", i, pawn ? pawn.GetPawnName() + " " + pawn.CurrentGameState : "-");
            }
            sb.AppendFormat(" | WanGod: {0}", Name(p2pNetEntityManager.GetWanGod()));
        }
        else
        {
            sb.Append("NetEntityManager: -");
        }
        m_Text.text = sb.ToString();
    }

    private void OnDisable()
    {
        m_Text.text = "";
    }

    private static string Name(Component entity)
    {
        return entity ? entity.name : "-";
    }
}
