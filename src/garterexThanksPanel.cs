/*
 * Runs a closing thanks screen. It fades in when shown, turns off the game's input devices while
 * open, and restarts the game on Enter or Space.
 */
using UnityEngine;
using UnityEngine.UI;

public class garterexThanksPanel : MonoBehaviour
{
    private CanvasGroup m_CanvasGroup;
    private float m_TargetAlpha;

    private void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }

    private void Start()
    {
        // The panel starts hidden, with input devices enabled.
        Close();
    }

    private void Update()
    {
        // Alpha moves by 3 per second, so a fade from 0 to 1 takes about 0.33 s. Close deactivates
        // the panel at once, so there is no fade-out.
        m_CanvasGroup.alpha = Mathf.MoveTowards(
            m_CanvasGroup.alpha,
            m_TargetAlpha,
            Time.deltaTime * 3f);

        // These keys are read from UnityEngine.Input directly, not through the device manager that
        // Show disables.
        if (Input.GetKeyDown(KeyCode.Return)
            || Input.GetKeyDown(KeyCode.KeypadEnter)
            || Input.GetKeyDown(KeyCode.Space))
        {
            Close();
            garterexGame.Instance.ShutDownThenRestart();
        }
    }

    public void Show()
    {
        garterexInputDeviceManager.SetDevicesEnabled(false);
        gameObject.SetActive(true);
        m_TargetAlpha = 1f;
        m_CanvasGroup.alpha = 0;
    }

    public void Close()
    {
        garterexInputDeviceManager.SetDevicesEnabled(true);
        gameObject.SetActive(false);
    }
}
