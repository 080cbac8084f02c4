/*
 * Keeps one persistent session object whose hooks do nothing. Init creates a GameObject with this
 * component, runs OnInit, stores it as the static instance and keeps it across scene loads.
 * Shutdown destroys it and clears the instance.
 */
using UnityEngine;

public class garterexDummySession : MonoBehaviour
{
    private static garterexDummySession _instance;

    public static garterexDummySession Instance
    {
        get { return _instance; }
    }

    public static void Init()
    {
        var go = new GameObject("DummySession");
        var com = go.AddComponent<garterexDummySession>();
        com.OnInit();
        _instance = com;

        DontDestroyOnLoad(go);
    }

    public static void Shutdown()
    {
        // Does nothing if Init was never called or the object is already destroyed.
        if (_instance)
        {
            Destroy(_instance.gameObject);
            _instance = null;
        }
    }

    private void OnDestroy()
    {

    }

    #region Override
    private bool m_Init;

    private void OnInit()
    {
    }
    #endregion
}
