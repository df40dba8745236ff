/*
 * Lets Lua load a scene by name, either asynchronously or immediately, inside a coroutine on the
 * singleton, and then calls the given Lua function if one is passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using SLua;

[CustomLuaClass]
/// <summary>
/// 场景加载类
/// </summary>
public class SceneLoader : CSingletonMonoBehaviour<SceneLoader>
{
    public static SceneLoader LuaInstance()
    {
        return Instance;
    }

    public void AsyncLoadScene(string sceneName, LuaFunction luaFunc)
    {
        StartCoroutine(LoadSceneAsync(sceneName, luaFunc));
    }

    public void SyncLoadScene(string sceneName, LuaFunction luaFunc)
    {
        StartCoroutine(LoadSceneSync(sceneName, luaFunc));
    }

    /// <summary>
    /// The callback receives the AsyncOperation at once, before loading finishes, so Lua can track
    /// it.
    /// </summary>
    IEnumerator LoadSceneAsync(string sceneName, LuaFunction luaFunc)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        if (luaFunc != null)
        {
            luaFunc.call(async);
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// The callback gets no arguments and runs after a 0.5 s wait.
    /// </summary>
    IEnumerator LoadSceneSync(string sceneName, LuaFunction luaFunc)
    {
        SceneManager.LoadScene(sceneName);
        yield return new WaitForSeconds(0.5f);
        if(luaFunc != null)
        {
            luaFunc.call();
        }
    }
}
