// Stand-in for the Facebook SDK's sign-in and Graph API (FB, FBResult, HttpMethod). Nothing is
// sent: Init calls back, Login logs in unless loginError is set (a user who declines), and API
// and Feed print the request and call back.
using UnityEngine;

namespace Facebook {
	public enum HttpMethod { POST }

	public class FBResult {
		public FBResult(string error) {
			Error = error;
		}

		public string Error { get; }
	}

	public static class FB {
		public static string loginError;

		public static bool IsLoggedIn { get; private set; }

		public static void Init(Action onInitComplete, Action<bool> onHideUnity) {
			onInitComplete();
		}

		public static void Login(string scope, Action<FBResult> callback) {
			IsLoggedIn = loginError == null;
			Console.WriteLine("FB.Login " + scope + ": " + (loginError ?? "logged in"));
			callback(new FBResult(loginError));
		}

		public static void Logout() {
			IsLoggedIn = false;
			Console.WriteLine("FB.Logout");
		}

		public static void API(string query, HttpMethod method, Action<FBResult> callback, WWWForm formData) {
			Console.WriteLine("FB.API " + method + " " + query + ": " + string.Join("; ", formData.fields));
			callback(new FBResult(null));
		}

		public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, Action<FBResult> callback) {
			Console.WriteLine("FB.Feed " + link + " " + linkName);
			callback(new FBResult(null));
		}
	}
}
