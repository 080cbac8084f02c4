/// <summary>
/// Shared game constants; the minute and hour frame counts assume 60 frames per second, 60 times 60
/// and 3600 times 60.
/// </summary>
public static class StaticData
{
    public const int OneMinuteFrames = 3600;//60fps 1分钟
    public const int OneHourFrames = 216000;//60fps 1小时
    public const float UnitScale = 128f;
    public const int RandomSeed = 25600;
}
