using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using dalvadex.Objects.Shared;

namespace dalvadex.Helpers
{
	public static class Shared
	{
		/// <summary>
		/// A PRO is 9 or 10 digits; dashes are allowed between them.
		/// </summary>
		public static bool ValidateRLPro(string pro, out string error)
		{
			error = string.Empty;
			var digits = (pro ?? string.Empty).Trim().Replace("-", "");
			if (digits.Length == 0 || !digits.All(char.IsDigit))
				error = "Tracking Number must contain only numbers.";
			else if (digits.Length < 9 || digits.Length > 10)
				error = "Tracking Number must be 9 or 10 digits.";
			return error.Length == 0;
		}

		public static bool IsPortrait(Page page)
		{
			return page.Height >= page.Width;
		}

		public static async Task<bool> EnableFreezable()
		{
			var payload = await Util.DoRESTGet(null, Util.envURL + "Service/RateQuote.svc/Freezable/", Settings.Token);
			if (payload == null)
				return false;
			var result = JsonConvert.DeserializeObject<ResultObject>(payload);
			return result.Result.Level == 0 && result.ToolResult != null && (bool)result.ToolResult;
		}

		/// <summary>
		/// The countries of the given type (ORIGIN or DESTINATION) for the app and origin; null
		/// when the call fails.
		/// </summary>
		public static async Task<List<Country>> GetCountriesFromSVC(string type, string app, string origin)
		{
			var parameters = new Dictionary<string, string> { { "type", type }, { "app", app }, { "origin", origin } };
			var payload = await Util.DoRESTGet(parameters, Util.envURL + "Service/ServicePoints.svc/Countries/", Settings.Token);
			if (payload == null)
				return null;
			var result = JsonConvert.DeserializeObject<ResultObject>(payload);
			if (!Util.isSessionStillActive(result.Result.Level, result.Result.Message, true) || result.Result.Level != 0)
				return null;
			return JsonConvert.DeserializeObject<List<Country>>(result.ToolResult.ToString());
		}

		public static bool ValidatePhone(string phone)
		{
			return phone != null && Regex.IsMatch(phone, @"^\(\d{3}\) \d{3}-\d{4}$");
		}

		/// <summary>
		/// Ten digits become "(XXX) XXX-XXXX"; anything else is returned as it is.
		/// </summary>
		public static string FormatPhone(string phone)
		{
			var digits = new string((phone ?? string.Empty).Where(char.IsDigit).ToArray());
			if (digits.Length != 10)
				return phone;
			return string.Format("({0}) {1}-{2}", digits.Substring(0, 3), digits.Substring(3, 3), digits.Substring(6));
		}
	}
}
