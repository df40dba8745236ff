// The asset loader: Lua scripts, prefabs, materials and shaders from the downloaded bundles.
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SLua;

public class AssetManager : CSingletonMonoBehaviour<AssetManager>
{
    public const string LuaBundle = "lua";

    static List<Shader> m_shaders = new List<Shader>();

    /// <summary>
    /// SLua's loader: the script fn ("Launcher", "a.b" or "a/b.lua") from the lua bundle, null
    /// when absent.
    /// </summary>
    public byte[] LoadLuaScriptForSingleAB(string fn)
    {
        string name = fn.EndsWith(".lua") ? fn.Substring(0, fn.Length - 4) : fn;
        name = name.Replace('.', '/') + ".lua";
        AssetBundle ab = CSingletonMonoBehaviour<AssetBundleManager>.Instance.GetBundle(LuaBundle);
        TextAsset script = ab != null ? ab.LoadAsset<TextAsset>(name) : null;
        if (script == null)
        {
            Debug.LogError("lua script not found: " + name);
            return null;
        }
        return script.bytes;
    }

    public void LuaScriptErrorReport(string msg)
    {
        Debug.LogError("Lua error: " + msg);
    }

    /// <summary>
    /// Loads an asset from the bundle that the manifest names for it.
    /// </summary>
    public static T LoadAsset<T>(string name) where T : UnityEngine.Object
    {
        string bundle = CSingletonMonoBehaviour<AssetBundleManager>.Instance.GetBundleName(name);
        if (bundle == null)
        {
            Debug.LogWarning("asset not in manifest: " + name);
            return null;
        }
        AssetBundle ab = CSingletonMonoBehaviour<AssetBundleManager>.Instance.GetBundle(bundle);
        return ab != null ? ab.LoadAsset<T>(name) : null;
    }

    public static T[] LoadAllAssets<T>(string bundle) where T : UnityEngine.Object
    {
        AssetBundle ab = CSingletonMonoBehaviour<AssetBundleManager>.Instance.GetBundle(bundle);
        return ab != null ? ab.LoadAllAssets<T>() : new T[0];
    }

    /// <summary>
    /// Loads every bundle that holds shaders and keeps the shaders.
    /// </summary>
    public static void LoadAllShader()
    {
        m_shaders.Clear();
        foreach (KeyValuePair<string, List<string>> kv in CSingletonMonoBehaviour<AssetBundleManager>.Instance.BundleAssets)
        {
            if (kv.Value.Exists(a => a.EndsWith(".shader", StringComparison.OrdinalIgnoreCase)))
            {
                m_shaders.AddRange(LoadAllAssets<Shader>(kv.Key));
            }
        }
        Debug.Log("shaders loaded: " + m_shaders.Count);
    }

    /// <summary>
    /// A new instance of the prefab, or null when it cannot be loaded.
    /// </summary>
    public static GameObject LoadPrefab(string name)
    {
        GameObject prefab = LoadAsset<GameObject>(name);
        return prefab != null ? UnityEngine.Object.Instantiate(prefab) : null;
    }

    /// <summary>
    /// Loads on the next frame, then calls back with the instance and calls the Lua function.
    /// </summary>
    public static void LoadPrefabASyn(string name, LuaFunction luaCallback, Action<GameObject> callback)
    {
        Instance.StartCoroutine(LoadPrefabRoutine(name, luaCallback, callback));
    }

    static IEnumerator LoadPrefabRoutine(string name, LuaFunction luaCallback, Action<GameObject> callback)
    {
        yield return null;
        GameObject go = LoadPrefab(name);
        if (callback != null)
        {
            callback(go);
        }
        if (luaCallback != null)
        {
            luaCallback.call();
        }
    }

    public static Material LoadMaterial(string name)
    {
        return LoadAsset<Material>(name);
    }

    public static void UnloadPrefab(GameObject go, bool unloadAllLoadedObjects)
    {
        if (go != null)
        {
            UnityEngine.Object.Destroy(go);
        }
    }
}
