// Stand-in for the Helpshift support SDK for Unity: records what it is given (no support screens exist here).
using System.Collections.Generic;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		static HelpshiftSdk instance;
		public string ApiKey, Domain, AppId;
		public HelpshiftUser LoggedInUser;
		/// <summary>The options of the last showFAQs/showConversation (null when none were given).</summary>
		public Dictionary<string, object> LastOptions;
		/// <summary>Each call by name, in order.</summary>
		public readonly List<string> Calls = new List<string>();

		public static HelpshiftSdk getInstance() { return instance ?? (instance = new HelpshiftSdk()); }

		public void install(string apiKey, string domain, string appId)
		{
			ApiKey = apiKey; Domain = domain; AppId = appId;
			Calls.Add("install");
		}

		public void login(HelpshiftUser user) { LoggedInUser = user; Calls.Add("login"); }
		public void logout() { LoggedInUser = null; Calls.Add("logout"); }
		public void showFAQs() { Show("showFAQs", null); }
		public void showFAQs(Dictionary<string, object> options) { Show("showFAQs", options); }
		public void showConversation() { Show("showConversation", null); }
		public void showConversation(Dictionary<string, object> options) { Show("showConversation", options); }
		/// <summary>
		/// Only stores the options and logs the call name; the real SDK opens its FAQ or
		/// conversation screen with these options.
		/// </summary>
		void Show(string call, Dictionary<string, object> options) { LastOptions = options; Calls.Add(call); }
	}

	public class HelpshiftUser
	{
		public readonly string identifier, email, name;
		HelpshiftUser(string identifier, string email, string name) { this.identifier = identifier; this.email = email; this.name = name; }

		public class Builder
		{
			readonly string identifier, email;
			string name;
			public Builder(string identifier, string email) { this.identifier = identifier; this.email = email; }
			public Builder setName(string name) { this.name = name; return this; }
			public HelpshiftUser build() { return new HelpshiftUser(identifier, email, name); }
		}
	}
}
