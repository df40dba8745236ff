// SLua generated-binding replacement.
public class Lua_Vector2List : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "Vector2List"); } }
