// The scene interface: UI, then music, then Lua.

public interface iScene
{
    void InitScene();
    void LoadUI();
    void PlayBGM();
    void LoadLua();
}
