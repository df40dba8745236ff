// Stand-in for the device side that Unity reaches from UnityEngine: the Java bridge (AndroidJavaObject/Class record every call
// and answer what the host has set for the method, else "", false, 0 or a new object) and Social.localUser (a sign-in that
// never succeeds).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Stand-in only: every call that reached the Java side, as "method(arg, arg)".
        public static readonly List<string> Calls = new List<string>();
        internal static readonly Dictionary<string, object> answers = new Dictionary<string, object>();
        // Stand-in only: the host sets what the device's Java side answers a method (EngineHost.Reset drops the answers).
        public static void SetAnswer(string method, object answer) { lock (answers) answers[method] = answer; }
        protected string className;
        protected AndroidJavaObject(string className) { this.className = className; }
        void Record(string method, object[] args)
        {
            var s = method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")";
            lock (Calls) Calls.Add(s);
            Debug.Log("[Java " + className + "] " + s);
        }
        static T Answer<T>(string name)
        {
            lock (answers) if (answers.TryGetValue(name, out var a)) return (T)a;
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(name);
            return default(T);
        }
        public void Call(string methodName, params object[] args) { Record(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        public static ISocialPlatform Active { get; } = new Local();
        public static ILocalUser localUser { get { return Active.localUser; } }
        class Local : ISocialPlatform
        {
            readonly LocalUser user = new LocalUser();
            public ILocalUser localUser { get { return user; } }
        }
        class LocalUser : ILocalUser
        {
            public string id { get { return ""; } }
            public string userName { get { return ""; } }
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}
