// SLua generated-binding replacement.
public class Lua_AutoDestruction : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "AutoDestruction"); } }
