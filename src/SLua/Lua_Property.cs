// SLua generated-binding replacement.
public class Lua_Property : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "Property"); } }
