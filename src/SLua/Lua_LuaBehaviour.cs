// SLua generated-binding replacement.
public class Lua_LuaBehaviour : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "LuaBehaviour"); } }
