// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics.CustomEvent): events are printed, not sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	public static class Analytics
	{
		/// <summary>
		/// Prints the event instead of sending it; always returns Ok.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Console.Out.WriteLine("Analytics: " + customEventName + " {" + data + "}");
			return AnalyticsResult.Ok;
		}
	}
}
