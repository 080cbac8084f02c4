/*
 * Shows one lobby panel at a time, chosen by a State value, and runs a two-entry ban choice while
 * in the ban-pick state. SetState stores the state and rebuilds the view. Every panel is hidden
 * first, then only the one that matches the state is activated. While the state is BanPickPanel,
 * Update reads device 0 each frame to move a cursor between 0 and 1, wrapping at both ends. It
 * then reports the choice through the callback registered beforehand.
 */
using System;
using UnityEngine;

public class garterexGame_LobbyView : MonoBehaviour
{
    public enum State
    {
        Hide,
        RequestLobbyList,
        CreatingLobby,
        WaitingForFriend,
        Connecting,
        WaitingRandomMatch,
        VersionError,
        NetworkError,
        NetworkNotice,
        LearnKnowledge,
        BanPickPanel,
    }

    private State _currentState;

    public GameObject RequestLobbyList;
    public GameObject CreatingLobby;
    public GameObject WaitingForFriend;
    public GameObject Connecting;
    public GameObject WaitingRandomMatch;
    public GameObject Error;
    public GameObject NetworkError;
    public GameObject NetworkNotice;
    public GameObject LearnKnowledge;
    
    public garterexBanPickPanel BanPickPanel;
    
    /// <summary>
    /// Cursor position in the ban panel. It is -1 until the panel is first shown, after which
    /// Update keeps it at 0 or 1.
    /// </summary>
    private int CurrentCharacterIndex;
    private Action<bool> _banCharacterCallback;

    private void Awake()
    {
        CurrentCharacterIndex = -1;
    }
    
    public void SetState(State state)
    {
        _currentState = state;
        UpdateView();
    }

    private void UpdateView()
    { 
        // Hiding everything first means that a change of state leaves only the new state's panel
        // active, or none for Hide.
        HideAll();
        switch (_currentState)
        {
            case State.Hide:
                break;
            case State.RequestLobbyList:
                RequestLobbyList.gameObject.SetActive(true);
                break;
            case State.CreatingLobby:
                CreatingLobby.gameObject.SetActive(true);
                break;
            case State.WaitingForFriend:
                WaitingForFriend.gameObject.SetActive(true);
                break;
            case State.Connecting:
                Connecting.gameObject.SetActive(true);
                break;
            case State.WaitingRandomMatch:
                WaitingRandomMatch.gameObject.SetActive(true);
                break;
            case State.VersionError:
                // VersionError has no panel of its own and uses the shared Error object.
                Error.gameObject.SetActive(true);
                break;
            case State.NetworkError:
                NetworkError.gameObject.SetActive(true);
                break;
            case State.NetworkNotice:
                NetworkNotice.gameObject.SetActive(true);
                break;
            case State.LearnKnowledge:
                LearnKnowledge.gameObject.SetActive(true);
                break;
            case State.BanPickPanel:
                BanPickPanel.gameObject.SetActive(true);
                // Each time the ban panel is entered, the cursor resets to the first entry.
                CurrentCharacterIndex = 0;
                break;
            default:
                // Reached only for a value outside the listed enum members.
                throw new ArgumentOutOfRangeException("type", _currentState, null);
        }
    }

    public void HideAll()
    {
        RequestLobbyList.gameObject.SetActive(false);
        CreatingLobby.gameObject.SetActive(false);
        WaitingForFriend.gameObject.SetActive(false);
        Connecting.gameObject.SetActive(false);
        WaitingRandomMatch.gameObject.SetActive(false);
        Error.gameObject.SetActive(false);
        NetworkError.gameObject.SetActive(false);
        NetworkNotice.gameObject.SetActive(false);
        LearnKnowledge.gameObject.SetActive(false);
        BanPickPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces any earlier callback, because only one is kept.
    /// </summary>
    public void RegisterBanCharacterCallback(Action<bool> act)
    {
        _banCharacterCallback = act;
    }
    
    private void Update()
    {
        if (_currentState == State.BanPickPanel)
        {
            if (garterexInputDeviceManager.Device0.OnUp)
            {
                // Moving up from 0 goes to -1 and wraps to 1. With only two entries, up and down
                // both toggle the cursor.
                CurrentCharacterIndex--;
                if (CurrentCharacterIndex == -1)
                {
                    CurrentCharacterIndex = 1;
                }
            }
            else if (garterexInputDeviceManager.Device0.OnDown)
            {
                CurrentCharacterIndex++;
                if (CurrentCharacterIndex == 2)
                {
                    CurrentCharacterIndex = 0;
                }
            }
            else if (garterexInputDeviceManager.Device0.OnConfirm || garterexInputDeviceManager.Device0.OnCancel)
            {
                // Confirm and cancel both report the current choice, and true means index 1 is
                // selected. RegisterBanCharacterCallback must have been called before this point.
                _banCharacterCallback(CurrentCharacterIndex == 1);
            }
            
            // The arrow is repositioned every frame, whether or not any input arrived.
            BanPickPanel.MoveArrowTo(CurrentCharacterIndex);
        }
    }
}
