// SLua generated-binding replacement.
public class Lua_SDKInterface : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "SDKInterface"); } }
