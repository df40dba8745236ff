// Replacement for SLua (Lua for Unity) over MoonSharp: the members the scripts use, with real Lua.
// CLR objects reach Lua as MoonSharp userdata (any type); a bound type is a global named like it whose static
// members are called with "." (NetCenter.ShareNetCenter()) and whose instances' members with ":".
// A Lua function or table handed to a C# parameter of type LuaFunction / LuaTable becomes one; a function handed to
// System.Action becomes a delegate that calls it. As in SLua, enum values reach Lua as numbers, a bound type also shows the
// public statics it inherits, and Lua has the standard library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.BasicDescriptors;
using MoonSharp.Interpreter.Interop.RegistrationPolicies;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace SLua
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
	public class CustomLuaClassAttribute : Attribute { }

	/// <summary>Marks a class whose static GetBindList() returns Action&lt;IntPtr&gt; routines; lower order runs first.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class LuaBinderAttribute : Attribute
	{
		public int order;
		public LuaBinderAttribute(int order) { this.order = order; }
	}

	/// <summary>LSF_BASIC: the [LuaBinder] bindings (always run); LSF_EXTEND: accepted, adds nothing here.</summary>
	[Flags]
	public enum LuaSvrFlag { LSF_BASIC = 1, LSF_EXTEND = 2 }

	public class LuaSvr
	{
		public static LuaState mainState;

		public LuaSvr() { mainState = new LuaState(); }

		public void init(Action<int> tick, Action complete, LuaSvrFlag flag = LuaSvrFlag.LSF_BASIC)
		{
			var binders = from a in AppDomain.CurrentDomain.GetAssemblies()
				where a.GetReferencedAssemblies().Any(n => n.Name == "Plugins")
				from t in a.GetTypes()
				let b = t.GetCustomAttribute<LuaBinderAttribute>()
				where b != null orderby b.order select t;
			foreach (Type t in binders.ToList())
				foreach (Action<IntPtr> reg in (Action<IntPtr>[])t.GetMethod("GetBindList").Invoke(null, null))
				{
					try { reg(mainState.L); }
					catch (Exception e) { mainState.Report(e); }
				}
			if (tick != null) tick(100);
			complete();
		}

		/// <summary>Runs the script named main (bytes from mainState.loaderDelegate), then its global main() if any.</summary>
		public object start(string main)
		{
			LuaState s = mainState;
			return s.Run(() =>
			{
				byte[] code = s.loaderDelegate == null ? null : s.loaderDelegate(main);
				if (code == null) throw new ScriptRuntimeException("script not found: " + main);
				s.script.DoStream(new MemoryStream(code), null, main);
				DynValue f = s.script.Globals.Get("main");
				return f.Type == DataType.Function ? s.script.Call(f) : DynValue.Nil;
			});
		}
	}

	public class LuaState
	{
		public delegate byte[] LoaderDelegate(string fn);
		public delegate void OutputDelegate(string msg);

		static readonly ConditionalWeakTable<Script, LuaState> states = new ConditionalWeakTable<Script, LuaState>();

		/// <summary>The state's handle, as SLua passes it to the generated reg routines.</summary>
		public IntPtr L;
		public LoaderDelegate loaderDelegate;
		public OutputDelegate errorDelegate;
		public readonly Script script;

		static LuaState()
		{
			// MoonSharp would take the engine stand-in for Unity: a limited platform (no io) and a loader of Unity assets.
			typeof(PlatformAutoDetector).GetField("m_AutoDetectionsDone", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
			UserData.RegistrationPolicy = new EnumsAsNumbers();
			CustomConvertersCollection c = Script.GlobalOptions.CustomConverters;
			c.SetScriptToClrCustomConversion(DataType.Function, typeof(LuaFunction), v => new LuaFunction(v.Function));
			c.SetScriptToClrCustomConversion(DataType.Function, typeof(Action), v => { var f = new LuaFunction(v.Function); return (Action)(() => f.call()); });
			c.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(v.Table));
			c.SetClrToScriptCustomConversion<LuaFunction>(f => DynValue.NewClosure(f.fn));
			c.SetClrToScriptCustomConversion<LuaTable>(t => DynValue.NewTable(t.table));
		}

		public LuaState()
		{
			script = new Script(CoreModules.Preset_Complete);
			script.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
			script.Options.ScriptLoader = new Loader { state = this };
			states.Add(script, this);
			L = GCHandle.ToIntPtr(GCHandle.Alloc(this, GCHandleType.Weak));
		}

		internal static LuaState Of(IntPtr l) { return GCHandle.FromIntPtr(l).Target as LuaState; }
		internal static LuaState Of(Script s) { LuaState r; states.TryGetValue(s, out r); return r; }

		public object doString(string chunk) { return Run(() => script.DoString(chunk)); }

		public LuaFunction getFunction(string name)
		{
			DynValue v = script.Globals.Get(name);
			return v.Type == DataType.Function ? new LuaFunction(v.Function) : null;
		}

		public object this[string name]
		{
			get { return ToClr(script.Globals.Get(name)); }
			set { script.Globals[name] = value; }
		}

		/// <summary>Runs Lua work; an error goes to errorDelegate and Debug.LogError, and the result is null.</summary>
		internal object Run(Func<DynValue> work)
		{
			try { return ToClr(work()); }
			catch (Exception e) { Report(e); return null; }
		}

		internal void Report(Exception e)
		{
			var ie = e as InterpreterException;
			string msg = ie != null ? (ie.DecoratedMessage ?? ie.Message) : e.ToString();
			UnityEngine.Debug.LogError(msg);
			if (errorDelegate != null) errorDelegate(msg);
		}

		internal static object ToClr(DynValue v)
		{
			v = v.ToScalar();
			switch (v.Type)
			{
				case DataType.Boolean: return v.Boolean;
				case DataType.Number: return v.Number;
				case DataType.String: return v.String;
				case DataType.Function: return new LuaFunction(v.Function);
				case DataType.Table: return new LuaTable(v.Table);
				case DataType.UserData: return v.UserData.Object;
				default: return null;
			}
		}

		/// <summary>Automatic registration, except that an enum's values are pushed as numbers: an unregistered enum is left
		/// to MoonSharp's number conversion, a registered one (bound, or nested in a bound type) gets a converter.</summary>
		class EnumsAsNumbers : IRegistrationPolicy
		{
			public IUserDataDescriptor HandleRegistration(IUserDataDescriptor newDescriptor, IUserDataDescriptor oldDescriptor)
			{
				if (newDescriptor != null && newDescriptor.Type.IsEnum)
					Script.GlobalOptions.CustomConverters.SetClrToScriptCustomConversion(newDescriptor.Type, (s, o) => DynValue.NewNumber(Convert.ToDouble(o)));
				return oldDescriptor ?? newDescriptor;
			}

			public bool AllowTypeAutoRegistration(Type type) { return !type.IsEnum; }
		}

		/// <summary>require(name) loads the module's bytes through loaderDelegate.</summary>
		class Loader : ScriptLoaderBase
		{
			public LuaState state;
			public override object LoadFile(string file, Table globalContext) { return state.loaderDelegate == null ? null : state.loaderDelegate(file); }
			public override bool ScriptFileExists(string name) { return true; }
			public override string ResolveModuleName(string modname, Table globalContext) { return modname; }
		}
	}

	public class LuaFunction
	{
		internal readonly Closure fn;
		internal LuaFunction(Closure fn) { this.fn = fn; }

		/// <summary>Calls the function; returns its first result as a CLR value (null on a Lua error, which is reported).</summary>
		public object call(params object[] args)
		{
			LuaState s = LuaState.Of(fn.OwnerScript);
			try { return LuaState.ToClr(fn.Call(args ?? new object[0])); }
			catch (Exception e) { if (s != null) s.Report(e); else UnityEngine.Debug.LogError(e.ToString()); return null; }
		}
	}

	public class LuaTable : IEnumerable<LuaTable.TablePair>
	{
		public struct TablePair { public object key; public object value; }

		internal readonly Table table;
		internal LuaTable(Table table) { this.table = table; }

		public IEnumerator<TablePair> GetEnumerator()
		{
			foreach (var p in table.Pairs.ToList())
				yield return new TablePair { key = LuaState.ToClr(p.Key), value = LuaState.ToClr(p.Value) };
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>Bytes handed between C# and Lua (protobuf payloads).</summary>
	public class ByteArray
	{
		readonly byte[] data;
		public ByteArray(byte[] data) { this.data = data; }
		public int Length { get { return data.Length; } }
		public byte[] GetData() { return data; }
	}

	/// <summary>Base of the generated Lua_X bindings.</summary>
	public class LuaObject
	{
		/// <summary>Binds the public type named typeName (found among the loaded assemblies) as a Lua global of
		/// its name; a type that is not there binds nothing.</summary>
		public static void reg(IntPtr l, string typeName)
		{
			Type t = FindType(typeName);
			LuaState s = LuaState.Of(l);
			if (t != null && s != null) s.script.Globals.Set(t.Name, Static(t));
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null && t.IsPublic) return t;
			}
			return null;
		}

		internal static DynValue Static(Type t)
		{
			var d = (DispatchingUserDataDescriptor)UserData.RegisterType(t);
			for (Type b = t.BaseType; b != null && b != typeof(object); b = b.BaseType)
				foreach (var m in new StandardUserDataDescriptor(b, InteropAccessMode.Default).Members)
					if (m.Value.IsStatic && m.Key != "__new" && !d.HasMember(m.Key)) d.AddMember(m.Key, m.Value);
			return UserData.CreateStatic(t);
		}
	}
}
