// SLua generated-binding replacement.
public class Lua_MapController : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "MapController"); } }
