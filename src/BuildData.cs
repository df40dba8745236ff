// The main-scene bridges: building taps and drags forwarded to Lua, building lookup, screen points.
using UnityEngine;
using SLua;

/// <summary>
/// Each callback calls the Lua global function of the same name.
/// </summary>
[CustomLuaClass]
public class BuildData
{
    /// <summary>
    /// Camera tweens travel this many world units per second.
    /// </summary>
    public const float MoveSpeed = 50f;

    public static void MainDragCallback()
    {
        CsharpCallLuaMgr.instance.Call("MainDragCallback");
    }

    public static void MainseneTouchCallback()
    {
        CsharpCallLuaMgr.instance.Call("MainseneTouchCallback");
    }

    public static void ReMainDragCallback()
    {
        CsharpCallLuaMgr.instance.Call("ReMainDragCallback");
    }

    public static void OnClickCallBackLua(int id)
    {
        CsharpCallLuaMgr.instance.Call("OnClickCallBackLua", id);
    }

    public static void OnAirCall(int id)
    {
        CsharpCallLuaMgr.instance.Call("OnAirCall", id);
    }

    /// <summary>
    /// Tween time for a camera move: proportional to the distance.
    /// </summary>
    public static float SetMoveTime(Vector3 from, Vector3 to)
    {
        return Vector3.Distance(from, to) / MoveSpeed;
    }

    /// <summary>
    /// The building under "BuildingLocation" whose name carries the id after its 9-character prefix
    /// (e.g. "Building_1001"); null when there is none.
    /// </summary>
    public static Transform GetbuidData(int id)
    {
        GameObject location = GameObject.Find("BuildingLocation");
        if (location == null)
        {
            return null;
        }
        string key = id.ToString();
        foreach (Transform building in location.transform)
        {
            if (building.name.Length > 9 && building.name.Substring(9) == key)
            {
                return building;
            }
        }
        return null;
    }
}

[CustomLuaClass]
public class LuaSceneObjectFind
{
    public static Vector3 WorldToScreenPoint(Vector3 position)
    {
        return Camera.main.WorldToScreenPoint(position);
    }
}
