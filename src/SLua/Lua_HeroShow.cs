// SLua generated-binding replacement.
public class Lua_HeroShow : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "HeroShow"); } }
