// SLua generated-binding replacement.
public class Lua_UserDefault : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "UserDefault"); } }
