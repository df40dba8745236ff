// The global state (battle type, debug flag) and debug output.
using UnityEngine;

public static class GlobalValue
{
    public static GameEnum.BattleType BattleType = GameEnum.BattleType.Unkonwn;

    public static bool IsDebug = false;

    public static void DebugLog(string msg)
    {
        Debug.Log(msg);
    }

    public static void DebugWarning(string msg)
    {
        Debug.LogWarning(msg);
    }

    public static void DebugError(string msg)
    {
        Debug.LogError(msg);
    }

    public static void DebugDrawLine(Vector3 from, Vector3 to, Color color, float duration)
    {
        if (IsDebug)
        {
            Debug.Log(string.Format("DrawLine {0} -> {1} {2} {3}s", from, to, color, duration));
        }
    }

    /// <summary>
    /// Projects a world point through the scene camera onto the screen, then back out through the
    /// UI camera; the target keeps its own depth.
    /// </summary>
    public static void ScenePositionToUIPosition(Camera sceneCamera, Camera uiCamera, Vector3 worldPos, Transform target)
    {
        Vector3 screenPos = sceneCamera.WorldToScreenPoint(worldPos);
        Vector3 uiPos = uiCamera.ScreenToWorldPoint(screenPos);
        uiPos.z = target.position.z;
        target.position = uiPos;
    }
}
