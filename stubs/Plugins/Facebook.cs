// Stand-in for the Facebook SDK for Unity (Facebook.Unity) and its Facebook.MiniJSON: init answers at once, a login
// answers a cancelled result, nobody is ever logged in. MiniJSON's Deserialize runs over System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }

	public class AccessToken
	{
		/// <summary>
		/// Never set here, so it is always null; in the Facebook SDK it holds the token of the
		/// logged-in user.
		/// </summary>
		public static AccessToken CurrentAccessToken { get; }
		public string UserId { get; }
	}

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get { return MiniJSON.Json.Deserialize(RawResult) as Dictionary<string, object>; } }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (callback != null) callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			// Answers at once with an error and sends no request, unlike the SDK, which queries
			// the Graph API with the given path.
			if (callback != null) callback(new Result { Error = "not logged in", RawResult = "{}" });
		}

		public static void LogOut() { }
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>Objects -> Dictionary&lt;string, object&gt;, arrays -> List&lt;object&gt;, numbers -> long or double;
		/// null for text that is not JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try { using (JsonDocument d = JsonDocument.Parse(json)) return Value(d.RootElement); }
			catch (JsonException) { return null; }
		}

		static object Value(JsonElement e)
		{
			long n;
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Value).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
