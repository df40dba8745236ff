// SLua generated-binding replacement.
public class Lua_SDKInterfaceDefault : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "SDKInterfaceDefault"); } }
