// SLua generated-binding replacement.
public class Lua_UIRecycleCell : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "UIRecycleCell"); } }
