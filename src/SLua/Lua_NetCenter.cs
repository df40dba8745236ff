// SLua generated-binding replacement.
public class Lua_NetCenter : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "NetCenter"); } }
