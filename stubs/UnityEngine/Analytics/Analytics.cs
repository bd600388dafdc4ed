// Stand-in for Unity Analytics (UnityEngine.Analytics): each call is reported as one console line
// "[Analytics] <name> k=v k=v" (SetUserId as "[Analytics] SetUserId userId=<id>").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
	/// <summary>
	/// Only Ok exists here, and every call returns it. Unity's AnalyticsResult also has failure
	/// values such as NotInitialized, AnalyticsDisabled and TooManyItems.
	/// </summary>
	public enum AnalyticsResult
	{
		Ok = 0,
	}

	public static class Analytics
	{
		public static AnalyticsResult SetUserId(string userId)
		{
			Report("SetUserId", new Dictionary<string, object> { { "userId", userId } });
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			Report(customEventName, null);
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Report(customEventName, eventData);
			return AnalyticsResult.Ok;
		}

		static void Report(string name, IDictionary<string, object> data)
		{
			StringBuilder line = new StringBuilder("[Analytics] ").Append(name);
			if (data != null)
			{
				foreach (KeyValuePair<string, object> entry in data)
					line.Append(' ').Append(entry.Key).Append('=').Append(Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
			}
			Console.Out.WriteLine(line.ToString());
		}
	}
}
