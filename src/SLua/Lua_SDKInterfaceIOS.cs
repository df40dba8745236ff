// SLua generated-binding replacement.
public class Lua_SDKInterfaceIOS : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "SDKInterfaceIOS"); } }
