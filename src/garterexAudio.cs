/*
 * Wraps Wwise calls: named constants for events, RTPCs and bus pause and resume events, plus
 * static helpers that post events, stop them and set values. Each helper works either on a given
 * game object or on the battle camera's object. LoadBanks loads the bank tree named All and sets
 * the initialized flag. The camera helpers need garterexBattleCamera.Instance to exist, and play
 * calls log their event names only when running in the editor.
 */
using UnityEngine;

public static class garterexAudio
{
   private static bool bInitialized = false;

   /// <summary>
   /// Post and stop calls hand these strings to Wwise as they are, so they must match the event
   /// names there exactly.
   /// </summary>
   public const string Play_BNPL_1 = "Play_BNPL_1";
   public const string Play_BNPL_1_loop = "Play_BNPL_1_loop";
   public const string Play_BNPL_2_loop = "Play_BNPL_2_loop";
   public const string Play_BuHu_1 = "Play_BuHu_1";
   public const string Play_BuHu_2 = "Play_BuHu_2";
   public const string Play_BuHu_Coin1 = "Play_BuHu_Coin1";
   public const string Play_BuHu_CoinDestroy = "Play_BuHu_CoinDestroy";
   public const string Play_BuHu_CoinGet = "Play_BuHu_CoinGet";
   public const string Reset_BuHu_Coin1 = "Reset_BuHu_Coin1";
   public const string Play_ChongBeiLou_1 = "Play_ChongBeiLou_1";
   public const string Play_ChongBeiLou_Loop = "Play_ChongBeiLou_Loop";
   public const string Play_DaKui_1 = "Play_DaKui_1";
   public const string Play_DaKui_2 = "Play_DaKui_2";
   public const string Play_DaKui_FZFlyBack = "Play_DaKui_FZFlyBack";
   public const string Play_DongYu_1 = "Play_DongYu_1";
   public const string Play_DongYu_1_Hit = "Play_DongYu_1_Hit";
   public const string Play_dongyu_2_loop = "Play_dongyu_2_loop";
   public const string Play_DuZi_1 = "Play_DuZi_1";
   public const string Play_DuZi_2 = "Play_DuZi_2";
   public const string Play_HeiBaiLian_1 = "Play_HeiBaiLian_1";
   public const string Play_HeiBaiLian_Hei = "Play_HeiBaiLian_Hei";
   public const string Play_HuangLaoBing_1 = "Play_HuangLaoBing_1";
   public const string Play_HuangLaoBing_XuLi1 = "Play_HuangLaoBing_XuLi1";
   public const string Play_HuangLaoBing_XuLi2 = "Play_HuangLaoBing_XuLi2";
   public const string Play_LeiHou_1 = "Play_LeiHou_1";
   public const string Play_LeiHou_1_mabi = "Play_LeiHou_1_mabi";
   public const string Play_LeiHou_2 = "Play_LeiHou_2";
   public const string Play_LiLaoYi_Fang = "Play_LiLaoYi_Fang";
   public const string Play_LiLaoYi_Shou = "Play_LiLaoYi_Shou";
   public const string Play_ShuiMu_1 = "Play_ShuiMu_1";
   public const string Play_ShuiMu_1_loop = "Play_ShuiMu_1_loop";
   public const string Play_ShuiMu_2 = "Play_ShuiMu_2";
   public const string Play_YanChou_1 = "Play_YanChou_1";
   public const string Play_YanChou_HuiWu = "Play_YanChou_HuiWu";
   public const string Play_YanChou_Loop = "Play_YanChou_Loop";
   public const string Play_ZhaoLaoDing_1 = "Play_ZhaoLaoDing_1";
   public const string Play_ZhaoLaoDing_2 = "Play_ZhaoLaoDing_2";
   public const string Play_FengZhaoLaoDing_0 = "Play_FengZhaoLaoDing_0";
   public const string Play_FengZhaoLaoDing_1 = "Play_FengZhaoLaoDing_1";
   public const string Play_FengZhaoLaoDing_2 = "Play_FengZhaoLaoDing_2";
   public const string Play_LuoBo_0 = "Play_LuoBo_0";
   public const string Play_LuoBo_1 = "Play_LuoBo_1";
   public const string Play_LuoBo_2 = "Play_LuoBo_2";
   public const string Play_LuoBo_3 = "Play_LuoBo_3";
   public const string Play_Jiao_0 = "Play_Jiao_0";
   public const string Play_Jiao_1 = "Play_Jiao_1";
   public const string Play_Hit_Big = "Play_Hit_Big";
   public const string Play_Hit_Blood = "Play_Hit_Blood";
   public const string Play_Hit_Dead_Blood = "Play_Hit_Dead_Blood";
   public const string Play_Hit_Small = "Play_Hit_Small";
   public const string Play_Hit_Small_Blood = "Play_Hit_Small_Blood";
   public const string Play_Hit_Continuous = "Play_Hit_Continuous";
   public const string Play_Hit_Ground = "Play_Hit_Ground";
   public const string Play_Hit_Metal = "Play_Hit_Metal";
   public const string Play_Hit_Wood = "Play_Hit_Wood";
   public const string Play_Sound_Death = "Play_Sound_Death";
   public const string Play_Sound_Down = "Play_Sound_Down";
   public const string Play_Hit_PawnGround = "Play_Hit_PawnGround";
   public const string Play_Sound_Mist_Drop = "Play_Sound_Mist_Drop";
   public const string Play_Sound_Mist_Finish = "Play_Sound_Mist_Finish";
   public const string Play_Sound_Mist_Front = "Play_Sound_Mist_Front";
   public const string Play_Sound_Skill2 = "Play_Sound_Skill2";
   public const string Play_Sound_Skill2_squat = "Play_Sound_Skill2_squat";
   public const string Play_Sound_Skill2_before = "Play_Sound_Skill2_before";
   public const string Play_Sound_Thunderbolt = "Play_Sound_Thunderbolt";
   public const string Play_Sound_Victory = "Play_Sound_Victory";
   public const string Play_Sound_yanwu = "Play_Sound_yanwu";
   public const string Play_Whoosh = "Play_Whoosh";
   public const string Play_Heal = "Play_Heal";
   public const string Play_Ghost = "Play_Ghost";
   public const string Play_Pause_Cancel = "Play_Pause_Cancel";
   public const string Play_Pause_Confirm = "Play_Pause_Confirm";
   public const string Play_UI_Cancel2 = "Play_UI_Cancel2";
   public const string Play_UI_Ban = "Play_UI_Ban";
   public const string Play_UI_Character_Entry = "Play_UI_Character_Entry";
   public const string Play_UI_Main = "Play_UI_Main";
   public const string Play_UI_Play1 = "Play_UI_Play1";
   public const string Play_UI_Play2 = "Play_UI_Play2";
   public const string Play_UI_Play_Xian = "Play_UI_Play_Xian";
   public const string Play_UI_Select_Characters = "Play_UI_Select_Characters";
   public const string Play_UI_Start_Game = "Play_UI_Start_Game";
   public const string Play_UI_Switch_Characters = "Play_UI_Switch_Characters";
   public const string Play_UI_Switch_Map = "Play_UI_Switch_Map";
   public const string Play_UI_Switch_Options = "Play_UI_Switch_Options";
   public const string Play_UI_Stamp = "Play_UI_Stamp";

   //Switch
   public const string PawnBounceSpeed = "PawnBounceSpeed";
   /// <summary>
   /// Used as RTPC names with SetRTPCValue; GeneralTimeScale and CameraSize are set by helpers
   /// below.
   /// </summary>
   public const string WeaponHitSpeed = "WeaponHitSpeed";
   public const string BNPLWeaponRotateSpeed = "BNPLWeaponRotateSpeed";
   public const string YanChouFireStrength = "YanChouFireStrength";
   public const string GeneralTimeScale = "GeneralTimeScale";
   public const string CameraSize = "CameraSize";
   public const string LuoBoMinePercentage = "LuoBoMinePercentage";
   public const string LuoBoSeedSpeed = "LuoBoSeedSpeed";
   
   //general channel state
   public const string FadeOut_All = "FadeOut_All";

   //UseStateGroup
   public const string Pause_GBus = "Pause_GBus";
   /// <summary>
   /// PauseAll and ResumeAll post these in pairs.
   /// </summary>
   public const string Pause_MBus = "Pause_MBus";
   public const string Resume_GBus = "Resume_GBus";
   public const string Resume_MBus = "Resume_MBus";

   public static void LoadBanks()
   {
      // Loads the tree named All; the flag only records that this has run.
      AkBankManager.LoadBnkTree("All", false, false);
      bInitialized = true;
   }
   
   public static void PlayOnCamera(string eventName)
   {
      // The event is posted on the battle camera's game object, so StopOnCamera on that same
      // object ends it.
      if(Application.isEditor)
         Debug.Log("WWise PlayOnCamera: "+eventName);
      
      AkSoundEngine.PostEvent(eventName, garterexBattleCamera.Instance.gameObject);
   }

   public static void Play(string eventName, GameObject gameObject)
   {
      if(Application.isEditor)
         Debug.Log("WWise Play: " + eventName);
      
      // Same as PlayOnCamera but on the given object, and Stop must be given the same object to
      // end it.
      AkSoundEngine.PostEvent(eventName, gameObject);
   }

   public static void Stop(string eventName, GameObject gameObject, bool sfx = false)
   {
      // Stops the event on the object with a linear fade of 500 ms when sfx is true and 100 ms
      // otherwise.
      AkSoundEngine.ExecuteActionOnEvent(eventName, AkActionOnEventType.AkActionOnEventType_Stop, gameObject, sfx ? 500 : 100,
         AkCurveInterpolation.AkCurveInterpolation_Linear);
   }
   
   public static void StopOnCamera(string eventName)
   {
      // Uses a 1 ms fade, so camera sounds end almost at once.
      AkSoundEngine.ExecuteActionOnEvent(eventName, AkActionOnEventType.AkActionOnEventType_Stop, garterexBattleCamera.Instance.gameObject, 1,
         AkCurveInterpolation.AkCurveInterpolation_Linear);
   }

   public static void SetRTPC(string name, float value, GameObject gameObject)
   {
      // Unlike Play, these log in builds too, once per call.
      Debug.Log("WWise SetRTPC: "+name+" "+value);
      AkSoundEngine.SetRTPCValue(name, value, gameObject);
   }
   
   public static void SetRTPCOnCamera(string name, float value)
   {
      Debug.Log("WWise SetRTPCOnCamera: "+name+" "+value);
      AkSoundEngine.SetRTPCValue(name, value, garterexBattleCamera.Instance.gameObject);
   }

   public static void FadeAll()
   {
      // Posts the fade event on no game object, then puts GeneralTimeScale back to 1.
      AkSoundEngine.PostEvent(FadeOut_All, null);
      ClearScaling();
   }

   public static void PauseAll()
   {
      AkSoundEngine.PostEvent(Pause_GBus, null);
      AkSoundEngine.PostEvent(Pause_MBus, null);
   }

   public static void ResumeAll()
   {
      AkSoundEngine.PostEvent(Resume_GBus, null);
      AkSoundEngine.PostEvent(Resume_MBus, null);
   }

   public static void ApplyScaling(bool on)
   {
      // On gives 0.1 and off gives 0, while ClearScaling is what sets 1; with no game object
      // passed, the value is set globally.
      AkSoundEngine.SetRTPCValue(GeneralTimeScale, on ? 0.1f : 0f);
   }

   public static void ClearScaling()
   {
      AkSoundEngine.SetRTPCValue(GeneralTimeScale, 1f);
   }
   
   public static void SetCameraSize(float value)
   {
      // Set globally, like the time scale.
      AkSoundEngine.SetRTPCValue(CameraSize, value);
   }
}
