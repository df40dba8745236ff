// SLua generated-binding replacement.
public class Lua_AppsflyerMgr : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "AppsflyerMgr"); } }
