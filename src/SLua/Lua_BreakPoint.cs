// SLua generated-binding replacement.
public class Lua_BreakPoint : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "BreakPoint"); } }
