// SLua generated-binding replacement.
public class Lua_BlockDrawManager : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "BlockDrawManager"); } }
