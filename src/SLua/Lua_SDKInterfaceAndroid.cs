// SLua generated-binding replacement.
public class Lua_SDKInterfaceAndroid : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "SDKInterfaceAndroid"); } }
