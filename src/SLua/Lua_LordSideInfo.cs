// SLua generated-binding replacement.
public class Lua_LordSideInfo : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "LordSideInfo"); } }
