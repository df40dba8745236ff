// SLua generated-binding replacement.
public class Lua_EventManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "EventManager"); } }
