// The common texture loader: loads them, then tells AppEngine to start Lua.
using UnityEngine;
using System.Collections.Generic;

public class TextureManage : CSingletonMonoBehaviour<TextureManage>
{
    public const string CommonTextureBundle = "textures_common";

    private List<Texture2D> m_textures = new List<Texture2D>();

    /// <summary>
    /// Runs on the frame after creation; the event is posted, so it arrives on the next update.
    /// </summary>
    void Start()
    {
        m_textures.AddRange(AssetManager.LoadAllAssets<Texture2D>(CommonTextureBundle));
        Debug.Log("common textures loaded: " + m_textures.Count);
        EventManager.GetInstance().PostEvent((int)EventID.ASSET_TEXTURE_LOADER_OVER);
    }
}
