using System.Collections.Generic;
using Newtonsoft.Json;
using dalvadex.Helpers;
using dalvadex.Objects.Shared;

namespace dalvadex.Security
{
	public static class Helpers
	{
		/// <summary>
		/// Asks the service whether a stored token is still a live session; a lapsed one returns
		/// the app to signed out.
		/// </summary>
		public static async void validateSessionState()
		{
			var token = Settings.Token;
			if (token == "0" || string.IsNullOrEmpty(token))
				return;
			var payload = await Util.DoRESTGet(new Dictionary<string, string>(), Util.envURL + "Service/Account.svc/Session/", token);
			if (payload == null)
				return;
			var result = JsonConvert.DeserializeObject<ResultObject>(payload);
			Util.isSessionStillActive(result.Result.Level, result.Result.Message, false);
		}
	}
}
