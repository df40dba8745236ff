// SLua generated-binding replacement.
public class Lua_RaycastList : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "RaycastList"); } }
