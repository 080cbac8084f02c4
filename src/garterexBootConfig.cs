/*
 * Asset, created from Unity's create menu, that holds Steam start-up switches and a
 * RestartAppIfNecessary choice defaulting to Invalid.
 */
using UnityEngine;


[CreateAssetMenu]
public class garterexBootConfig : ScriptableObject
{

    [Header("Steam : ")]
    public bool CheckSteamInit = true;
    public bool NoAppIdTxtFile = true;
    public bool Login = false;
        
    public RestartAppIfNecessaryType RestartAppIfNecessary = RestartAppIfNecessaryType.Invalid;

    public enum RestartAppIfNecessaryType
    {
        Invalid,
        WanbaWarriorsDemo,
        WanbaWarriors
    }
}
