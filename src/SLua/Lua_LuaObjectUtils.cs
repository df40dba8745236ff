// SLua generated-binding replacement.
public class Lua_LuaObjectUtils : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "LuaObjectUtils"); } }
