// SLua generated-binding replacement.
public class Lua_AppEngine : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "AppEngine"); } }
