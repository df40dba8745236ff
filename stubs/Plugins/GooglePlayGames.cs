// Stand-in for the Google Play Games plugin for Unity: configured and activated, never authenticated.
namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static bool DebugLogEnabled { get; set; }
		public static PlayGamesClientConfiguration Configuration { get; private set; }
		public static bool Activated { get; private set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Configuration = configuration; }
		public static PlayGamesPlatform Activate() { Activated = true; return Instance; }
		/// <summary>
		/// Always false, even after Activate; the real platform reports whether a player has signed
		/// in.
		/// </summary>
		public bool IsAuthenticated() { return false; }
		public void SignOut() { }
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public bool IsRequestingEmail { get; private set; }

		public class Builder
		{
			bool email;
			public Builder RequestEmail() { email = true; return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { IsRequestingEmail = email }; }
		}
	}
}
