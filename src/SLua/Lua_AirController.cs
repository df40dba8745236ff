// SLua generated-binding replacement.
public class Lua_AirController : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "AirController"); } }
