// Stand-in for the Google Universal Analytics plugin (Analytics.gua): each event hit is kept in a list and logged; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class Analytics {
	public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}

public class GoogleUniversalAnalytics {
	public List<string> hits = new List<string>(); // "category/action/label/value"

	public void sendEventHit(string eventCategory, string eventAction, string eventLabel, int eventValue = -1) {
		string hit = eventCategory + "/" + eventAction + "/" + eventLabel + "/" + eventValue;
		hits.Add(hit);
		Debug.Log("Analytics event: " + hit);
	}
}
