// SLua generated-binding replacement.
public class Lua_WorldArmy : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "WorldArmy"); } }
