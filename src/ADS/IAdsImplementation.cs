/*
 * Declares the contract for an ad provider: a priority, per-zone availability checks and display,
 * clearing, and start and finish events.
 */
using System;

namespace ADS
{
	public interface IAdsImplementation
	{
		event Action<string> OnAdsStarted;
		event Action<bool, string> OnAdsFinished;

		int priority { get; }

		void Clear();
		bool IsAdsAvailable(string zoneName);
		bool ShowAds(string zoneName);
	}
}
