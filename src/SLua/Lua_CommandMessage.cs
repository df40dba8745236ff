// SLua generated-binding replacement.
public class Lua_CommandMessage : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "CommandMessage"); } }
