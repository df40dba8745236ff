// SLua generated-binding replacement.
public class Lua_RoleShaderChange : SLua.LuaObject { public static void reg(System.IntPtr l) { reg(l, "RoleShaderChange"); } }
