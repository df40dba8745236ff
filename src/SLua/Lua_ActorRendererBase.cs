// SLua generated-binding replacement.
public class Lua_ActorRendererBase : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "ActorRendererBase"); } }
