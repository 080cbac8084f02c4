/*
 * Runs a two-field email sign-up panel driven by keyboard presses. Show disables the game's input
 * devices and starts on the first field. Enter or Tab moves from the first field to the second,
 * and Tab goes back. Enter on the second field appends both entries to a text file in the working
 * directory and switches to a farewell page. Enter or Space there hides the panel and restarts the
 * game, and each frame the canvas group alpha eases toward its target.
 */
using System;
using System.IO;
using System.Net.Mail;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class garterexEmailPanel : MonoBehaviour
{
    public GameObject Page0;
    public GameObject Page1;
    public InputField Field0;
    public InputField Field1;

    private CanvasGroup canvasGroup;

    private float targetAlpha;

    private enum State
    {
        InputField0,
        InputField1,
        Bye
    }

    static readonly string ExhibitionEmailsPath = Environment.CurrentDirectory + "/exhibition_emails.txt";

    private State _currentState;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Start()
    {
        // Starts hidden, and Hide also re-enables the input devices.
        Hide();
    }

    private void Update()
    {
        switch( _currentState )
        {
            case State.InputField0:
                // Re-selected every frame, so focus returns to the active field even if something
                // else was selected.
                EventSystem.current.SetSelectedGameObject(Field0.gameObject);
                if( Input.GetKeyDown( KeyCode.Return )
                    || Input.GetKeyDown( KeyCode.KeypadEnter ) )
                {
                    _currentState = State.InputField1;
                }
                if( Input.GetKeyDown( KeyCode.Tab ) )
                {
                    _currentState = State.InputField1;
                }
                break;
            case State.InputField1:
                EventSystem.current.SetSelectedGameObject(Field1.gameObject);
                if( Input.GetKeyDown( KeyCode.Return )
                    || Input.GetKeyDown( KeyCode.KeypadEnter ) )
                {
                    SaveEmails();
                    Page0.gameObject.SetActive(false);
                    Page1.gameObject.SetActive(true);
                    _currentState = State.Bye;
                }
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    _currentState = State.InputField0;
                }
                break;
            case State.Bye:
                if( Input.GetKeyDown( KeyCode.Return )
                    || Input.GetKeyDown( KeyCode.KeypadEnter )
                    || Input.GetKeyDown( KeyCode.Space ) )
                {
                    Hide();
                    garterexGame.Instance.ShutDownThenRestart();
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Moves at 3 units per second, so a fade from 0 to 1 takes about a third of a second.
        canvasGroup.alpha = Mathf.MoveTowards( canvasGroup.alpha, targetAlpha, Time.deltaTime * 3 );
    }

    public void Show()
    {
        garterexInputDeviceManager.SetDevicesEnabled(false);
        gameObject.SetActive(true);
        Page0.gameObject.SetActive(true);
        Page1.gameObject.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
        _currentState = State.InputField0;
        targetAlpha = 1;
        // Alpha starts at 0 so Update fades it in toward the target of 1.
        canvasGroup.alpha = 0;
    }

    public void Hide()
    {
        garterexInputDeviceManager.SetDevicesEnabled(true);
        gameObject.SetActive(false);
    }

    public bool IsShowing()
    {
        return gameObject.activeSelf;
    }

    void SaveEmails()
    {
        var email0 = Field0.text;
        var email1 = Field1.text;

        AppendLines( email0, email1 );

        // Cleared without firing change callbacks, so the next Show starts with empty fields.
        Field0.SetTextWithoutNotify( "" );
        Field1.SetTextWithoutNotify( "" );
    }

    void AppendLines(params string[] lines)
    {
        // File.AppendText creates the file if it is missing and appends otherwise. The writer is
        // disposed after both lines are written.
        using( var sw = File.AppendText( ExhibitionEmailsPath ) )
        {
            foreach( var s in lines )
            {
                if( IsValidEmail( s ) )
                {
                    sw.WriteLine( s );
                }
                else
                {
                    // Invalid entries are kept but prefixed with "// ", so an empty field writes
                    // just "// ".
                    sw.WriteLine( "// " + s );
                }
            }
        }
    }

    static bool IsValidEmail(string emailAddress)
    {
        try
        {
            return new MailAddress( emailAddress ).Address == emailAddress;
        }
        catch
        {
            return false;
        }
    }
}
