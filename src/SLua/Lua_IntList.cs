// SLua generated-binding replacement.
public class Lua_IntList : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "IntList"); } }
