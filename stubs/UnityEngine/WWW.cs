// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP GET, done when made.
using System;
using System.Net.Http;

namespace UnityEngine {
	// The request runs to its end in the constructor, so isDone holds at once (a yield on it resumes the next frame).
	public class WWW {
		static HttpClient _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url) {
			text = "";
			try {
				HttpResponseMessage response = _client.GetAsync(url).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = (e.InnerException ?? e).Message;
			}
			isDone = true;
		}
	}
}
