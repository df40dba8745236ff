/*
 * After delayTime seconds, calls a Lua callback if one is set, otherwise unloads this object
 * through AssetManager.
 */
using UnityEngine;
using SLua;

[SLua.CustomLuaClass]
public class AutoDestruction : MonoBehaviour
{

    public float delayTime = 1.0f;
    LuaFunction finishLua;

    int initCount = 0;
    void OnEnable()
    {
		initCount++;
		// The first enable is skipped; each later one schedules the delayed call.
		if (initCount > 1)
		{
			AutoDestory();
		}
    }

	public void SetFinishLuaFunc(LuaFunction callback)
	{
		finishLua = callback;
	}
    
    public void AutoDestory()
    {
        Invoke("DelayFunc", delayTime);
    }

    void DelayFunc()
    {
		if (finishLua != null)
		{
			finishLua.call();
		}
		else
		{
			AssetManager.UnloadPrefab(gameObject, false);
		}
    }
}
