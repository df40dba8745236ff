// SLua generated-binding replacement.
public class Lua_GuideMask : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "GuideMask"); } }
