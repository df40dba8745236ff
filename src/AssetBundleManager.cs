// The bundle index: reads the downloaded "manifest" and opens bundles.
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The manifest has one line per bundle: the bundle path, then the names of the assets it holds.
/// Bundles are the files ResmgrNative downloaded under persistentDataPath/res/.
/// </summary>
public class AssetBundleManager : CSingletonMonoBehaviour<AssetBundleManager>
{
    private Dictionary<string, string> m_assetToBundle = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, List<string>> m_bundleAssets = new Dictionary<string, List<string>>();
    private Dictionary<string, AssetBundle> m_bundles = new Dictionary<string, AssetBundle>();

    public static string ResPath
    {
        get { return Application.persistentDataPath + "/res/"; }
    }

    public Dictionary<string, List<string>> BundleAssets
    {
        get { return m_bundleAssets; }
    }

    public void InitManifest()
    {
        m_assetToBundle.Clear();
        m_bundleAssets.Clear();
        string path = ResPath + "manifest";
        if (!File.Exists(path))
        {
            Debug.LogError("manifest not found: " + path);
            return;
        }
        foreach (string line in File.ReadAllLines(path))
        {
            string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }
            List<string> assets = new List<string>();
            for (int i = 1; i < parts.Length; i++)
            {
                assets.Add(parts[i]);
                // An asset is asked for with or without its extension.
                m_assetToBundle[parts[i]] = parts[0];
                m_assetToBundle[Path.ChangeExtension(parts[i], null)] = parts[0];
            }
            m_bundleAssets[parts[0]] = assets;
        }
    }

    /// <summary>
    /// The bundle holding the asset, or null when the manifest does not list it.
    /// </summary>
    public string GetBundleName(string assetName)
    {
        string bundle;
        return m_assetToBundle.TryGetValue(assetName, out bundle) ? bundle : null;
    }

    /// <summary>
    /// Opens a bundle once and keeps it; null when the file is missing.
    /// </summary>
    public AssetBundle GetBundle(string bundleName)
    {
        AssetBundle ab;
        if (!m_bundles.TryGetValue(bundleName, out ab) || ab == null)
        {
            ab = AssetBundle.LoadFromFile(ResPath + bundleName);
            if (ab == null)
            {
                Debug.LogError("bundle not found: " + ResPath + bundleName);
                return null;
            }
            m_bundles[bundleName] = ab;
        }
        return ab;
    }
}
