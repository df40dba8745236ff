// SLua generated-binding replacement.
public class Lua_ZombieSpawn : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ZombieSpawn"); } }
