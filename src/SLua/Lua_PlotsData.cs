// SLua generated-binding replacement.
public class Lua_PlotsData : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "PlotsData"); } }
