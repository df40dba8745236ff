// SLua generated-binding replacement.
public class Lua_CarController : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CarController"); } }
