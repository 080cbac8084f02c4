/*
 * Applies broadcast world state on the client. Messages queued in p2pWorldClientEventHub are
 * popped once per step; their world events are executed and their snapshots are copied onto the
 * pawns and WanGod held by p2pNetEntityManager. LocalFrame counts fixed-update ticks and restarts
 * from zero with each battle, when the hub's queues are also cleared.
 */
using UnityEngine;
using P2p;

public class p2pWorldClient : MonoBehaviour
{
    public static p2pWorldClient Instance
    {
        get { return _worldClient; }
    }

    /// <summary>
    /// The event hub is added as a second component here, and its Awake sets the hub's static
    /// Instance.
    /// </summary>
    public static void Create()
    {
        var l = new GameObject("WorldClient");
        var t = l.AddComponent<p2pWorldClient>();
        l.AddComponent<p2pWorldClientEventHub>();
        _worldClient = t;
        
        DontDestroyOnLoad(l);
    }
    
    public static void Shutdown()
    {
        if (_worldClient)
        {
            GameObject.Destroy(_worldClient.gameObject);
            _worldClient = null;
        }
    }

    public int LocalFrame
    {
        get { return _localFrame; }
    }

    private void Awake()
    {
        
    }

    public void StartBattleClient()
    {
        _localFrame = 0;
        p2pWorldClientEventHub.Instance.CleanBeforeNextBattle();
    }

    private void ReceiveBattleWorldMessage(BattleWorldMessage t)
    {
        HandleSnapshot(t.pawn1);
        HandleSnapshot(t.pawn2);
        HandleSnapshot(t.pawn3);
        HandleSnapshot(t.pawn4);
        HandleSnapshot(t.wanGod);
    }

    private void ReceiveEventManagerBroadCast(EventManagerMessage t)
    {
        // Pawn property changes are ignored while the events replay.
        garterexPawn.IgnorePropertyChange = true;
        garterexWorldEventLogic.Execute(t.snapshot.WanGodEvents, t.snapshot.PawnEvents);
        garterexPawn.IgnorePropertyChange = false;
    }

    /// <summary>
    /// The snapshot's InstanceId is the canonical pawn index 0 to 3.
    /// </summary>
    private void HandleSnapshot(PawnSnapshot pawnSnapshot)
    {
        p2pNetEntityManager.GetPawnByCanonicalIndex(pawnSnapshot.InstanceId).ApplySnapshot(pawnSnapshot);
    }
    
    private void HandleSnapshot(WanGodSnapshot wanGodSnapshot)
    {
        p2pNetEntityManager.GetWanGod().ApplySnapshot(wanGodSnapshot);
    }
    
    private void ReceiveEventManagerThenActivateSelectorSnapshot(EventManagerMessage t)
    {
        garterexWorldEventLogic.ExecSelector(t.snapshot.SelectorEvents);
    }

    public static void DrawLine(Vector2 position, Vector2 extents, Color color, float duration)
    {
        Debug.DrawLine(position - Vector2.up * extents.y, position + Vector2.up * extents.y, color, duration);
        Debug.DrawLine(position - Vector2.right * extents.x, position + Vector2.right * extents.x, color, duration);
    }
    
    private void FixedUpdate()
    {
        _localFrame++;
    }

    /// <summary>
    /// Runs only selector events, after all queued event messages have been merged into one.
    /// </summary>
    public void HandleEventBufferedBuffer()
    {
        EventManagerMessage eventManagerMessage;
        if (p2pWorldClientEventHub.Instance.TryPopEvent(out eventManagerMessage))
        {
            ReceiveEventManagerThenActivateSelectorSnapshot(eventManagerMessage);
        }
    }

    /// <summary>
    /// Logs the pending event lists, then runs the queued pawn and WanGod events before applying
    /// one world snapshot, and finally advances the director by one step.
    /// </summary>
    public void HandleMomentBufferedBuffer()
    {
        EventManagerMessage eventManagerMessage;
        BattleWorldMessage battleWorldMessage;
        
        foreach (var selectorEvent in garterexEventManager.Instance.SelectorEventList)
        {
            Debug.Log("client event + " + selectorEvent.Type + " " + garterexEventManager.Instance.SelectorEventList.Count);
        }
        
        foreach (var pawnEvent in garterexEventManager.Instance.PawnEventList)
        {
            Debug.Log("client event + " + pawnEvent.Type + " " + garterexEventManager.Instance.PawnEventList.Count);
        }
        
        foreach (var wanGodEvent in garterexEventManager.Instance.WanGodEventList)
        {
            Debug.Log("client event + " + wanGodEvent.Type + " " + garterexEventManager.Instance.WanGodEventList.Count);
        }

        if (p2pWorldClientEventHub.Instance.TryPopEvent(out eventManagerMessage))
        {
            ReceiveEventManagerBroadCast(eventManagerMessage);
        }
        
        //客户端使用计时器的缓存以保证渲染帧率的稳定步进
        if (p2pWorldClientEventHub.Instance.TryPopBattleMessage(out battleWorldMessage))
        {
            ReceiveBattleWorldMessage(battleWorldMessage);
        }

        HandleNormalDirector();
    }

    private void HandleNormalDirector()
    {
        garterexMomentDirector.Instance.ForwardOnce();
    }
    
    private garterexPawn GetPlayer2L()
    {
        return garterexGame.Instance.GetPlayer(false).CurrentBattlePawn;
    }

    private static p2pWorldClient _worldClient;

    private int _localFrame;

    public bool DrawServerState = true;
    public float ServerStateDuration = 0.6f;
}
