using System;

namespace App.Common.Global
{
	/// <summary>
	/// The game server's addresses, all under the origin in the environment variable GAME_SERVER_URL
	/// (default http://127.0.0.1:5080/), read at each use.
	/// </summary>
	public static class URL
	{
		public const string SQLITE_FILE_NAME = "master.sqlite";
		public const string SQLITE_USER_FILE_NAME = "user.sqlite";

		private static string ORIGIN {
			get {
				string origin = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
				if (string.IsNullOrEmpty(origin))
					return "http://127.0.0.1:5080/";
				return origin.EndsWith("/") ? origin : origin + "/";
			}
		}

		public static string API_URL { get { return ORIGIN + "api"; } }
		public static string CDN_ORIGIN { get { return ORIGIN + "cdn/"; } }
		public static string HELP_URL { get { return CDN_ORIGIN + "help/index.html"; } }
		public static string StoreUrl { get { return CDN_ORIGIN + "store.html"; } }
		// {0}: gacha id; GACHA_DETAIL_HTML's as four digits
		public static string GACHA_BANNER_TEXTURE { get { return CDN_ORIGIN + "gacha/banner_{0}.png"; } }
		public static string GACHA_BANNER_SUB_TEXTURE { get { return CDN_ORIGIN + "gacha/banner_sub_{0}.png"; } }
		public static string GACHA_DETAIL_HTML { get { return CDN_ORIGIN + "gacha/detail_{0}.html"; } }
	}
}
