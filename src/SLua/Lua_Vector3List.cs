// SLua generated-binding replacement.
public class Lua_Vector3List : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "Vector3List"); } }
