using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace dalvadex.Helpers
{
	/// <summary>
	/// App settings kept on the device. Signed out is a token of "0" or empty.
	/// </summary>
	public static class Settings
	{
		static ISettings AppSettings => CrossSettings.Current;

		public static string Token
		{
			get => AppSettings.GetValueOrDefault("token_key", "0");
			set => AppSettings.AddOrUpdateValue("token_key", value);
		}

		public static string Cookie
		{
			get => AppSettings.GetValueOrDefault("cookie_key", string.Empty);
			set => AppSettings.AddOrUpdateValue("cookie_key", value);
		}

		/// <summary>
		/// The password the sign-in payload is encrypted with; the service holds the same one.
		/// </summary>
		public static string MyRLCECode => AppSettings.GetValueOrDefault("ecode_key", "dalvadex-mobile-sign-in-2017");

		public static string RLCSUPPORTNumber => AppSettings.GetValueOrDefault("support_number_key", "8005550199");

		public static string RLCSUPPORTNumberDisplay => AppSettings.GetValueOrDefault("support_number_display_key", "800-555-0199");
	}
}
