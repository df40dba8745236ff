// SLua generated-binding replacement.
public class Lua_LuaDoTween : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "LuaDoTween"); } }
