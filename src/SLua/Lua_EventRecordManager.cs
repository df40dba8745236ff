// SLua generated-binding replacement.
public class Lua_EventRecordManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "EventRecordManager"); } }
