// SLua generated-binding replacement.
public class Lua_TroopFrameEvent : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "TroopFrameEvent"); } }
