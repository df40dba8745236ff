// SLua generated-binding replacement.
public class Lua_ParticleAutoDestruction : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ParticleAutoDestruction"); } }
