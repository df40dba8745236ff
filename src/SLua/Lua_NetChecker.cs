// SLua generated-binding replacement.
public class Lua_NetChecker : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "NetChecker"); } }
