/*
 * Keeps one persistent session object for a two-player Steam lobby match: who is in the lobby, who
 * hosts, and whether the link is alive. FixedUpdate sends a hello each second, the peer echoes its
 * frame back, and the round trip gives a ping shown on the HUD. If hellos stop arriving, the HUD
 * shows a timeout and the connect-failed callback runs.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

public class garterexSteamP2pSession : MonoBehaviour
{
    private static garterexSteamP2pSession _instance = null;
    public static garterexSteamP2pSession Instance => _instance;

    private bool _isTwoPlayerMatchSimulation = false;

    public ulong ServerId;
    public List<ulong> AllMemberId;
    public ulong LeftPlayerId;
    public ulong RightPlayerId;
    public ulong LobbyId;
    public List<ulong> OtherMemberId;
    public ulong RivalId;

    public bool ReceivedHello;
    private int _battleCount = 0;
    public int BattleCount => _battleCount;

    public static void Create(bool isTwoClientSimulationMode)
    {
        GameObject gameObject = new GameObject("SteamP2pSession");
        var session = gameObject.AddComponent<garterexSteamP2pSession>();
        session._isTwoPlayerMatchSimulation = isTwoClientSimulationMode;
        // Simulation mode has no lobby, so LobbyId is 0 and Initialize returns before reading
        // lobby members.
        session.LobbyId = isTwoClientSimulationMode ? 0 : garterexSteamWrapper.LobbyId.m_SteamID;
        session.Initialize();
        _instance = session;
        // Kept across scene loads; DestroyP2pSession closes the peer sessions, destroys it and
        // clears Instance.
        DontDestroyOnLoad(gameObject);
    }

    public static void DestroyP2pSession()
    {
        if (_instance)
        {
            if (_instance.OtherMemberId != null)
            {
                foreach (ulong id in _instance.OtherMemberId)
                {
                    SteamNetworking.CloseP2PSessionWithUser(new CSteamID(id));
                }
            }
            
            Destroy(_instance.gameObject);
            _instance = null;
        }
    }

    void OnDestroy()
    {
        if (_isTwoPlayerMatchSimulation)
        {
            return;
        }

        // Session length is counted in hellos sent times the one-second interval, so 90 hellos
        // report 90.
        garterexAnalytics.ReportSessionLength(_battleCount, (int)(_helloTimes * HelloInterval));
    }

    public void CountNewBattle()
    {
        _battleCount++;
    }

    private static Action _connectFailed;
    public static void SetConnectFailedCallback(Action action)
    {
        _connectFailed = action;
    }
    
    public void SendHello()
    {
        HelloMessage helloMessageData = new HelloMessage();
        helloMessageData.SentFrame = garterexGame.GetCurrentFrame();
        
        garterexMessageSender.Send<HelloMessage>(helloMessageData, P2PSendTargetType.OtherReliable);
    }

    /// <summary>
    /// A hello from the peer marks the link alive for the timeout check in FixedUpdate and is
    /// answered with its own frame number.
    /// </summary>
    public void OnMessageHello(HelloMessage hellomessage)
    {
        ReceivedHello = true;
        _lastHelloTime = Time.time;
        
        SendHelloBack(hellomessage.SentFrame, hellomessage.RaiseBy);
    }

    public void SendHelloBack(int ack, ulong receiver)
    {
        HelloBackMessage helloMessageData = new HelloBackMessage();
        helloMessageData.SentFrame = ack;
        garterexMessageSender.Send<HelloBackMessage>(helloMessageData, P2PSendTargetType.TargetReliable, receiver);
    }

    public void OnMessageHelloBack(HelloBackMessage message)
    {
        // The echoed frame was stamped by this side, so the difference is round-trip frames; 12
        // frames become 0.2 s at 60 per second.
        int deltaFrameCount = (garterexGame.GetCurrentFrame() - message.SentFrame);

        // Calculated averaged sync time
        float second = deltaFrameCount * 1.0f / 60;
        // Weights the new sample by 0.9: from 0.1 s with a 0.2 s sample the value becomes 0.19 s.
        _smoothedPing = Mathf.Lerp(_smoothedPing, second, 0.9f);

        garterexHUDManager.Instance.SetPing(!garterexGame.IsOnLineServer(), _smoothedPing);
    }
    

    
    private float _helloTimer;
    private const float HelloInterval = 1f;
    private float _lastHelloTime;
    private float _smoothedPing;

    private const float _timeoutWarningTime = 2f;
    private const float _maximumHelloBackTime = 8;
    private int _helloTimes;

    void FixedUpdate()
    {
        if (_isTwoPlayerMatchSimulation)
        {
            return;
        }

        // The timer starts at 0, so the first hello goes out on the second fixed step; later ones
        // follow every HelloInterval.
        if (_helloTimer < 0)
        {
            _helloTimer = HelloInterval;
            SendHello();
            _helloTimes++;
        }

        _helloTimer -= Time.fixedDeltaTime;

        // Timeouts are checked only after a first hello has arrived, so a peer that never speaks
        // triggers neither.
        if (ReceivedHello)
        {
            float deltaTime = Time.time - _lastHelloTime;
            if (deltaTime > _timeoutWarningTime)
            {
                // Share of the 8 s limit, truncated: 3 s of silence shows 37.
                float percentage = (int) (100f * deltaTime / _maximumHelloBackTime);
                garterexHUDManager.Instance.SetTimeout(!garterexGame.IsOnLineServer(), percentage);
            }

            if (deltaTime > _maximumHelloBackTime)
            {
                // Runs on every fixed step while the silence lasts, not just once.
                _connectFailed?.Invoke();
            }
        }
    }
    
    private void Initialize()
    {
        if (_isTwoPlayerMatchSimulation)
        {
            return;
        }

        CSteamID temp;
        temp = new CSteamID(LobbyId);
        // The lobby owner is both the server and the left player; the right player is the last
        // non-owner member found.
        ServerId = SteamMatchmaking.GetLobbyOwner(temp).m_SteamID;
        LeftPlayerId = ServerId;

        int count = SteamMatchmaking.GetNumLobbyMembers(temp);
        AllMemberId = new List<ulong>();
        OtherMemberId = new List<ulong>();
            
        for (int i = 0; i < count; ++i)
        {
            CSteamID m = SteamMatchmaking.GetLobbyMemberByIndex(temp, i);
            AllMemberId.Add(m.m_SteamID);
            if (m.m_SteamID != ServerId)
            {
                RightPlayerId = m.m_SteamID;
            }

            // Other members exclude the local user; the rival is the first of them.
            if (m != SteamUser.GetSteamID())
            {
                OtherMemberId.Add(m.m_SteamID);
            }
        }

        RivalId = OtherMemberId[0];
    }

    public void ForEachOtherMemberId(System.Action<ulong> idHandler)
    {
        for (int i = 0; i < OtherMemberId.Count; ++i)
        {
            idHandler.Invoke(OtherMemberId[i]);
        }
    }
}
