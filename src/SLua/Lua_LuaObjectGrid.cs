// SLua generated-binding replacement.
public class Lua_LuaObjectGrid : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "LuaObjectGrid"); } }
