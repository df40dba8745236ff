// SLua generated-binding replacement.
public class Lua_MonsterInfo : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "MonsterInfo"); } }
