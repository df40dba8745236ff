// SLua generated-binding replacement.
public class Lua_SDKInterfaceGoogle : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "SDKInterfaceGoogle"); } }
