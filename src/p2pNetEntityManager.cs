/*
 * Keeps the networked match entities (two selectors, four pawns and the WanGod) in one component
 * that persists across scenes, and runs the reliable setup handshake that creates them. A Send
 * method broadcasts a setup or state message to all peers, and each peer's Receive builds the
 * entities or fires the player event. In game mode, Receive then answers the sender with a
 * targeted ack, which sets a flag or counter on the sender. The static getters read from the
 * single instance, so Create must run before them. Pawns use canonical indices: 0 and 1 are the
 * left team's first and second pawn, 2 and 3 the right team's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class p2pNetEntityManager : MonoBehaviour
{ 
    public static p2pNetEntityManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The GameObject survives scene loads, so the entities and handshake state outlive scene
    /// changes.
    /// </summary>
    public static void Create()
    {
        var s = new GameObject("NetEntityManager");
        _instance = s.AddComponent<p2pNetEntityManager>();
        GameObject.DontDestroyOnLoad(s);
    }

    /// <summary>
    /// Unity's object truth test also treats an already destroyed instance as absent.
    /// </summary>
    public static void Shutdown()
    {
        if (_instance)
        {
            GameObject.Destroy(_instance.gameObject);
            _instance = null;
        }
    }

    public bool GotSelectSetupMessageAck
    {
        get { return _gotSelectSetupMessageAck; }
        set { _gotSelectSetupMessageAck = value; }
    }

    public bool GotBattleSetupMessageAck
    {
        get { return _gotBattleSetupMessageAck; }
        set { _gotBattleSetupMessageAck = value; }
    }

    /// <summary>
    /// Setting true adds one pending ack, and setting false removes one without going below zero.
    /// For example, two acks arriving in one frame give 2, and after one false the getter still
    /// reports true.
    /// </summary>
    public bool GotPlayerStateChangeMessageAck
    {
        get { return _gotPlayerStateChangeMessageAck > 0; }
        set { _gotPlayerStateChangeMessageAck = value ? _gotPlayerStateChangeMessageAck + 1 : Math.Max(0, _gotPlayerStateChangeMessageAck - 1); }
    }

    public void DestroyWanGod()
    {
        UnityEngine.GameObject.Destroy(_wanGod.gameObject);
    }

    public static void SendSelectSetupMessage()
    {
        garterexMessageSender.Send<SelectSetupMessage>(new SelectSetupMessage(), P2PSendTargetType.AllReliable);
    }

    /// <summary>
    /// Every peer that gets the message creates both selectors. Only in game mode is the ack sent
    /// back to RaiseBy, the sender's id.
    /// </summary>
    public void Receive(SelectSetupMessage message)
    {
        _leftSelector = garterexSelector.Create(true);
        _rightSelector = garterexSelector.Create(false);

        if (garterexGame.IsGameMode())
        {
            SendSelectSetupMessageAck(message.RaiseBy);
        }
    }

    private static void SendSelectSetupMessageAck(ulong targetId)
    {
        garterexMessageSender.Send<SelectSetupMessageAck>(new SelectSetupMessageAck(), P2PSendTargetType.TargetReliable, targetId);
    }

    public void Receive(SelectSetupMessageAck message)
    {
        _gotSelectSetupMessageAck = true;
    }
    
    /// <summary>
    /// Index 0 of each list is that side's first pawn and index 1 its second, so each list needs at
    /// least two results. A Skin of 0 becomes true in the create data, and ids 0 to 3 are the
    /// canonical indices that GetPawnByCanonicalIndex maps back.
    /// </summary>
    public static void SendBattleSetupMessage(List<garterexSelector.SelectResult> selectResultLeft, List<garterexSelector.SelectResult> selectResultRight)
    {
        var message = new BattleSetupMessage();
        message.p1PawnCD = new garterexPawn.CreateData(
            0,
            selectResultLeft[0].PawnTypeId,
            selectResultLeft[0].Skin == 0,
            selectResultLeft[0].Level);

        message.p1ControlPawnCD = new garterexPawn.CreateData(
            1,
            selectResultLeft[1].PawnTypeId,
            selectResultLeft[1].Skin == 0,
            selectResultLeft[1].Level);
        
        message.p2PawnCD = new garterexPawn.CreateData(
            2,
            selectResultRight[0].PawnTypeId,
            selectResultRight[0].Skin == 0,
            selectResultRight[0].Level);
        
        message.p2ControlPawnCD = new garterexPawn.CreateData(
            3,
            selectResultRight[1].PawnTypeId,
            selectResultRight[1].Skin == 0,
            selectResultRight[1].Level);
        
        garterexMessageSender.Send<BattleSetupMessage>(message, P2PSendTargetType.AllReliable);
    }

    /// <summary>
    /// Pawns are created in the order of the canonical ids 0 to 3 sent in BattleSetupMessage, then
    /// the WanGod.
    /// </summary>
    public void Receive(BattleSetupMessage message)
    {
        _pawn0 = garterexPawn.Create(message.p1PawnCD);
        _pawn1 = garterexPawn.Create(message.p1ControlPawnCD);
        _pawn2 = garterexPawn.Create(message.p2PawnCD);
        _pawn3 = garterexPawn.Create(message.p2ControlPawnCD);
        _wanGod = garterexWanGod.Create();

        if (garterexGame.IsGameMode())
        {
            SendBattleSetupMessageAck(message.RaiseBy);
        }
    }

    private void SendBattleSetupMessageAck(ulong targetId)
    {
        garterexMessageSender.Send<BattleSetupMessageAck>(new BattleSetupMessageAck(), P2PSendTargetType.TargetReliable, targetId);
    }

    public void Receive(BattleSetupMessageAck message)
    {
        _gotBattleSetupMessageAck = true;
    }

    /// <summary>
    /// LeftOrRight is true for the left team, the same convention GetSelectorByTeam uses.
    /// </summary>
    public static void SendPlayerStateChangeMessage(garterexPlayer player, garterexPlayer.State nextState)
    {
        var message = new PlayerStateChangeMessage()
        {
            LeftOrRight = player.Team == garterexPlayer.TeamType.Left,
            newState = nextState
        };
        
        garterexMessageSender.Send<PlayerStateChangeMessage>(message, P2PSendTargetType.AllReliable);
    }
    
    public void Receive(PlayerStateChangeMessage message)
    {
        // States with no matching player event are accepted and still acked. FirstPawnFight and
        // SecondPawnFight share one event, told apart by its flag. An unknown state throws before
        // any ack goes back.
        switch (message.newState)
        {
            case garterexPlayer.State._End:
            case garterexPlayer.State.BeforeSelect:
            case garterexPlayer.State.Battle:
                break;
            case garterexPlayer.State.BanSelect:
                garterexGame.Instance.GetPlayer(message.LeftOrRight).SendEvent_BanSelect();
                break;
            case garterexPlayer.State.PickSelect:
                garterexGame.Instance.GetPlayer(message.LeftOrRight).SendEvent_PickSelect();
                break;
            case garterexPlayer.State.WaitingSelect:
                garterexGame.Instance.GetPlayer(message.LeftOrRight).SendEvent_WaitingSelect();
                break;
            case garterexPlayer.State.ReadySelect:
                garterexGame.Instance.GetPlayer(message.LeftOrRight).SendEvent_ReadySelect();
                break;
            case garterexPlayer.State.AllOnBench:
                garterexGame.Instance.GetPlayer(message.LeftOrRight).SendEvent_AllOnBench();
                break;
            case garterexPlayer.State.FirstPawnFight:
                garterexGame.Instance.GetPlayer(message.LeftOrRight).SendEvent_FirstPawnFight(true);
                break;
            case garterexPlayer.State.SecondPawnComing:
                garterexGame.Instance.GetPlayer(message.LeftOrRight).SendEvent_SecondPawnComing();
                break;
            case garterexPlayer.State.SecondPawnFight:
                garterexGame.Instance.GetPlayer(message.LeftOrRight).SendEvent_FirstPawnFight(false);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if (garterexGame.IsGameMode())
        {
            SendPlayerStateChangeMessageAck(message.RaiseBy, message.LeftOrRight, message.newState);
        }
    }

    private void SendPlayerStateChangeMessageAck(ulong targetId, bool leftOrRight, garterexPlayer.State nextState)
    {
        garterexMessageSender.Send<PlayerStateChangeMessageAck>(new PlayerStateChangeMessageAck()
        {
            LeftOrRight = leftOrRight,
            newState = nextState
        }, P2PSendTargetType.TargetReliable, targetId);
    }
    
    /// <summary>
    /// Increments rather than setting true, so acks for both players arriving in one frame are each
    /// counted.
    /// </summary>
    public void Receive(PlayerStateChangeMessageAck message)
    {
        _gotPlayerStateChangeMessageAck++;
    }

    public static bool IsSelectorAllNotNull()
    {
        // Uses Unity's object truth test, so a destroyed selector counts as missing.
        return GetLeftSelector() && GetRightSelector();
    }

    public static garterexSelector GetSelectorByTeam(bool leftOrRight)
    {
        return leftOrRight ? GetLeftSelector() : GetRightSelector();
    }

    public static garterexSelector GetLeftSelector()
    {
        return _instance._leftSelector;
    }
    
    public static garterexSelector GetRightSelector()
    {
        return _instance._rightSelector;
    }
    
    public static bool IsBattlePawnAllNotNull()
    {
        return GetLeftFirstPawn() && GetLeftSecondPawn() && GetRightFirstPawn() && GetRightSecondPawn();
    }

    /// <summary>
    /// Any index outside 0 to 3 yields null.
    /// </summary>
    public static garterexPawn GetPawnByCanonicalIndex(int pawnIndex)
    {
        garterexPawn pawn = null;
        switch (pawnIndex)
        {
            case 0:
                pawn = _instance._pawn0;    
                break;
            case 1:
                pawn = _instance._pawn1;    
                break;
            case 2:
                pawn = _instance._pawn2;    
                break;
            case 3:
                pawn = _instance._pawn3;    
                break;
        }

        return pawn;
    }
    
    /// <summary>
    /// Returns the first alive pawn of each team, checking the first pawn before the second, or
    /// null for a team with none. An exception thrown in the try block, such as from a missing
    /// instance, is swallowed, and the instance check that follows then returns nulls.
    /// </summary>
    public static void GetBattlingPawn(out garterexPawn leftPawn, out garterexPawn rightPawn)
    {
        try
        {
            if (!_instance._pawn0 || !_instance._pawn1 || !_instance._pawn2 || !_instance._pawn3)
            {
                leftPawn = null;
                rightPawn = null;
                return;
            }
        }
        catch
        {
            // ignored
        }
        
        if (!_instance)
        {
            leftPawn = null;
            rightPawn = null;
            return;
        }
        if (_instance._pawn0.IsBattleAlive)
        {
            leftPawn = _instance._pawn0;
        }
        else if (_instance._pawn1.IsBattleAlive)
        {
            leftPawn = _instance._pawn1;
        }
        else
        {
            leftPawn = null;
        }
        if (_instance._pawn2.IsBattleAlive)
        {
            rightPawn = _instance._pawn2;
        }
        else if (_instance._pawn3.IsBattleAlive)
        {
            rightPawn = _instance._pawn3;
        }
        else
        {
            rightPawn = null;
        }
    }

    public static garterexPawn GetLeftFirstPawn()
    {
        return _instance._pawn0;
    }

    public static garterexPawn GetLeftSecondPawn()
    {
        return _instance._pawn1;
    }

    public static garterexPawn GetRightFirstPawn()
    {
        return _instance._pawn2;
    }
    
    public static garterexPawn GetRightSecondPawn()
    {
        return _instance._pawn3;
    }

    /// <summary>
    /// Makes the same choice as GetBattlingPawn for one team, but expects all four pawns to exist.
    /// </summary>
    public static garterexPawn GetActivePawnByTeam(bool leftOrRight)
    {
        if (leftOrRight)
        {
            if (_instance._pawn0.IsBattleAlive)
            {
                return _instance._pawn0;
            }

            if (_instance._pawn1.IsBattleAlive)
            {
                return _instance._pawn1;
            }

            return null;
        }

        if (_instance._pawn2.IsBattleAlive)
        {
            return _instance._pawn2;
        }

        if (_instance._pawn3.IsBattleAlive)
        {
            return _instance._pawn3;
        }

        return null;
    }
    
    public static garterexWanGod GetWanGod()
    {
        return _instance._wanGod;
    }

    /// <summary>
    /// Created on first use and kept in a static field, so it is not tied to this manager's
    /// instance or to Shutdown.
    /// </summary>
    public static p2pNetDebugPanel GetNetDebugPanel()
    {
        if (!_netDebugPanel)
        {
            _netDebugPanel = p2pNetDebugPanel.Create();
        }
        return _netDebugPanel;
    }

    private static p2pNetEntityManager _instance;

    private static p2pNetDebugPanel _netDebugPanel;
    
    private garterexSelector _leftSelector;
    private garterexSelector _rightSelector;
    
    private garterexPawn _pawn0;
    private garterexPawn _pawn1;
    private garterexPawn _pawn2;
    private garterexPawn _pawn3;

    private garterexWanGod _wanGod;

    private bool _gotSelectSetupMessageAck;

    private bool _gotBattleSetupMessageAck;
    
    private int _gotPlayerStateChangeMessageAck; // acks not yet taken: the two players' acks can come in one frame
}
