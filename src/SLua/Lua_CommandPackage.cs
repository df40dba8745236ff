// SLua generated-binding replacement.
public class Lua_CommandPackage : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CommandPackage"); } }
