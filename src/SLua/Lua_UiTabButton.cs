// SLua generated-binding replacement.
public class Lua_UiTabButton : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "UiTabButton"); } }
