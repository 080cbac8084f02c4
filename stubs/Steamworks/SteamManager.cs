// Stand-in for the SteamManager script that comes with Steamworks.NET (global namespace): Steam is not initialised here.
public class SteamManager : UnityEngine.MonoBehaviour
{
    public static bool Initialized { get; internal set; }
}
