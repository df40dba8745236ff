// SLua generated-binding replacement.
public class Lua_HeroIDFacadeHandle : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "HeroIDFacadeHandle"); } }
