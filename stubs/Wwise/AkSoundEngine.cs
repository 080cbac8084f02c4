// Stand-in for the Wwise Unity integration (AkSoundEngine, AkBankManager): plays nothing and loads no bank.
using UnityEngine;

public enum AkActionOnEventType { AkActionOnEventType_Stop = 0 }
public enum AkCurveInterpolation { AkCurveInterpolation_Linear = 4 }

public static class AkSoundEngine
{
    public const uint AK_INVALID_PLAYING_ID = 0;

    // Nothing is played: no playing id.
    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        return AK_INVALID_PLAYING_ID;
    }

    public static void ExecuteActionOnEvent(string in_pszEventName, AkActionOnEventType in_ActionType, GameObject in_gameObjectID,
        int in_uTransitionDuration, AkCurveInterpolation in_eFadeCurve)
    {
    }

    public static void SetRTPCValue(string in_pszRtpcName, float in_value, GameObject in_gameObjectID = null)
    {
    }
}

public static class AkBankManager
{
    public static void LoadBnkTree(string bankName, bool decodeBank, bool saveDecodedBank) { }
}
