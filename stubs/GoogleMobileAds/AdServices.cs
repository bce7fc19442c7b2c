// Stand-in for the ad and ad-consent services: no ad network is reached. The consent the player gives is
// recorded in a file under Application.persistentDataPath and read back; an interstitial is "shown" by
// printing it, and only when one was loaded.
using System;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum DebugLocation { NOT_EEA, TESTDEVICES }

	public sealed class AdConsentInfo
	{
		public bool HasConsented { get; internal set; }
		public bool HasAcceptedPersonalizedAds { get; internal set; }
		public bool IsUnderAgeOfConsent { get; internal set; }
		public bool UserLocationRequiresConsent { get; internal set; }
		public bool MayShowPersonalizedAds { get { return HasConsented && HasAcceptedPersonalizedAds && !IsUnderAgeOfConsent; } }
	}
}

public static class AdConsentManager
{
	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "ad_consent.txt"); } }

	/// <summary>Answers with the consent this device has recorded.</summary>
	public static void Prepare(string publisherId, Action<AdConsentInfo> onReady, DebugLocation location)
	{
		var info = new AdConsentInfo { UserLocationRequiresConsent = location != DebugLocation.NOT_EEA };
		if (File.Exists(FilePath))
		{
			var parts = File.ReadAllText(FilePath).Split(' ');
			info.HasConsented = parts[0] == "1";
			info.HasAcceptedPersonalizedAds = parts.Length > 1 && parts[1] == "1";
		}
		onReady?.Invoke(info);
	}

	/// <summary>Records the player's answer for the publisher.</summary>
	public static void SetNewAdConsent(string publisherId, bool consent, bool personalized)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, (consent ? "1" : "0") + " " + (personalized ? "1" : "0"));
		Debug.Log("[ad consent] " + (consent ? "given" : "withdrawn") + (personalized ? ", personalized ads" : ", non-personalized ads"));
	}
}

public static class InterstitialManager
{
	static string unitId;
	static bool loaded;

	public static void Prepare(string adUnitId, Action onClosed) { unitId = adUnitId; loaded = false; }
	public static void LoadAd() { loaded = unitId != null; }
	/// <summary>Shows (prints) the interstitial, only when one was loaded.</summary>
	public static void OpenInterstitial()
	{
		if (!loaded) return;
		loaded = false;
		Debug.Log("[interstitial] shown: " + unitId);
	}
}
