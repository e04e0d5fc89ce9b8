// Stand-in for the Tune tracking SDK (TuneSDK): records what it is told and sends nothing.
using System.Collections.Generic;

namespace TuneSDK
{
	/// <summary>An event to measure; fields left null were not given.</summary>
	public class TuneEvent
	{
		public string name;
		public int? level;
		public double? revenue;
		public string currencyCode;

		public TuneEvent(string name)
		{
			this.name = name;
		}
	}

	/// <summary>Keeps the settings, sessions and events it was given in public fields for tests to read.</summary>
	public static class Tune
	{
		public static string AdvertiserId;
		public static string ConversionKey;
		public static string UserId;
		public static int SessionsMeasured;
		public static readonly List<TuneEvent> MeasuredEvents = new List<TuneEvent>();

		public static void Init(string advertiserId, string conversionKey)
		{
			AdvertiserId = advertiserId;
			ConversionKey = conversionKey;
		}

		public static void SetUserId(string userId)
		{
			UserId = userId;
		}

		public static void MeasureSession()
		{
			SessionsMeasured++;
		}

		public static void MeasureEvent(TuneEvent tuneEvent)
		{
			MeasuredEvents.Add(tuneEvent);
		}
	}
}
