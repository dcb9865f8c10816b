using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace dalvadex.Helpers
{
	/// <summary>
	/// Calls to the carrier's web service. Every answer is a ResultObject; both calls return the
	/// body on success and null on any failure.
	/// </summary>
	public static class Util
	{
		public static string envURL = "http://127.0.0.1:5080/";
		public static string mobileSiteURL = "https://m.dalvadex.example";

		/// <summary>
		/// The level the service answers with when the token sent is no longer a live session.
		/// </summary>
		public const int SessionExpiredLevel = 401;

		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

		public static Task<string> DoRESTGet(Dictionary<string, string> parameters, string url, string token)
		{
			var query = string.Join("&", (parameters ?? new Dictionary<string, string>()).Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value ?? "")));
			return Send(new HttpRequestMessage(HttpMethod.Get, query.Length > 0 ? url + "?" + query : url), token);
		}

		public static Task<string> DoRESTPost(Dictionary<string, string> form, string url, string token)
		{
			return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form ?? new Dictionary<string, string>()) }, token);
		}

		static async Task<string> Send(HttpRequestMessage request, string token)
		{
			// A call over the network never answers before its caller has moved on.
			await Task.Yield();
			try
			{
				request.Headers.TryAddWithoutValidation("Token", token ?? "");
				request.Headers.TryAddWithoutValidation("Cookie", Settings.Cookie ?? "");
				using (var response = await client.SendAsync(request))
					return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static string GetSafeString(string value)
		{
			return value == null ? string.Empty : value.Trim();
		}

		/// <summary>
		/// False when the service said the session has expired: the token and cookie are cleared,
		/// the app returns to signed out and, when show is set, the message is shown.
		/// </summary>
		public static bool isSessionStillActive(int level, string message, bool show)
		{
			if (level != SessionExpiredLevel)
				return true;
			Settings.Token = string.Empty;
			Settings.Cookie = string.Empty;
			var mainPage = (MainPageCS)Application.Current.MainPage;
			mainPage.onTimeout();
			if (show)
				XfPopups.XfPopups.ShowPopup(mainPage, new ErrorPopup(message));
			return false;
		}
	}
}
