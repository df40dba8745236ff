// The quality levels; only High shows the simple shadow.

public enum GameQualitySetting
{
    Low,
    Medium,
    High,
}
