// SLua generated-binding replacement.
public class Lua_AssetManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "AssetManager"); } }
