// SLua generated-binding replacement.
public class Lua_SceneLoader : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "SceneLoader"); } }
