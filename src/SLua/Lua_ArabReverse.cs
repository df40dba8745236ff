// SLua generated-binding replacement.
public class Lua_ArabReverse : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ArabReverse"); } }
