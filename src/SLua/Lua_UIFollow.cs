// SLua generated-binding replacement.
public class Lua_UIFollow : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "UIFollow"); } }
