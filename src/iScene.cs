// The game's own scene interface (missing from the first commit): UI, then music, then Lua.

public interface iScene
{
    void InitScene();
    void LoadUI();
    void PlayBGM();
    void LoadLua();
}
