// The game's own quality levels (missing from the first commit); only High shows the simple shadow.

public enum GameQualitySetting
{
    Low,
    Medium,
    High,
}
