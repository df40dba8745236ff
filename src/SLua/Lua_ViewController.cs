// SLua generated-binding replacement.
public class Lua_ViewController : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ViewController"); } }
