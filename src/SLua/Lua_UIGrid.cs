// SLua generated-binding replacement.
public class Lua_UIGrid : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "UIGrid"); } }
