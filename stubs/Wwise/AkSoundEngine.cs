// Stand-in for the Wwise Unity integration (AkSoundEngine, AkBankManager): plays nothing, records what it is asked.
using System.Collections.Generic;
using UnityEngine;

public enum AkActionOnEventType { AkActionOnEventType_Stop = 0 }
public enum AkCurveInterpolation { AkCurveInterpolation_Linear = 4 }

// One request made to the sound engine.
public class AkCall
{
    public string method;    // "PostEvent", "ExecuteActionOnEvent", "SetRTPCValue"
    public string name;      // event or RTPC name
    public GameObject gameObject;
    public float value;      // RTPC value, or transition duration (ms) of ExecuteActionOnEvent
    public AkActionOnEventType action;
    public override string ToString() { return method + " " + name + (gameObject != null ? " on " + gameObject.name : "") + " " + value; }
}

public static class AkSoundEngine
{
    public const uint AK_INVALID_PLAYING_ID = 0;
    // Only the latest MaxCalls requests are kept.
    public static int MaxCalls = 10000;
    public static readonly List<AkCall> Calls = new List<AkCall>();

    static void Record(AkCall call)
    {
        Calls.Add(call);
        if (Calls.Count > MaxCalls) Calls.RemoveRange(0, Calls.Count - MaxCalls / 2);
    }

    // Nothing is played: no playing id.
    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        Record(new AkCall { method = "PostEvent", name = in_pszEventName, gameObject = in_gameObjectID });
        return AK_INVALID_PLAYING_ID;
    }

    public static void ExecuteActionOnEvent(string in_pszEventName, AkActionOnEventType in_ActionType, GameObject in_gameObjectID,
        int in_uTransitionDuration, AkCurveInterpolation in_eFadeCurve)
    {
        Record(new AkCall { method = "ExecuteActionOnEvent", name = in_pszEventName, gameObject = in_gameObjectID, value = in_uTransitionDuration, action = in_ActionType });
    }

    public static void SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID = null)
    {
        Record(new AkCall { method = "SetRTPCValue", name = in_pszRtpcName, gameObject = in_gameObjectID, value = in_value });
    }
}

public static class AkBankManager
{
    // Names of the bank trees asked to load, in order.
    public static readonly List<string> LoadedBankTrees = new List<string>();
    public static void LoadBnkTree(string bankName, bool decodeBank, bool saveDecodedBank) { LoadedBankTrees.Add(bankName); }
}
