// Plain stand-in for the Google Mobile Ads Unity plugin 2.x (AdMob): every load succeeds and raises AdLoaded
// on a later frame (never inside LoadAd); showing prints what would show. An interstitial that was shown is
// closed by the player on a later frame (AdOpened, AdClosing, AdClosed) and must be loaded again. Destroy
// stops all events.
using System;
using System.Collections.Generic;
using UnityEngine;

// Loads never fail and nobody leaves the application, so some events are declared for the callers but never raised.
#pragma warning disable 0067

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight }

	public enum Gender { Unknown, Male, Female }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);

		public AdSize(int width, int height) { Width = width; Height = height; }
		public int Width { get; private set; }
		public int Height { get; private set; }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class AdRequest
	{
		AdRequest() { }

		public List<string> Keywords { get; private set; }
		public Dictionary<string, string> Extras { get; private set; }

		public class Builder
		{
			readonly List<string> keywords = new List<string>();
			readonly Dictionary<string, string> extras = new Dictionary<string, string>();

			public Builder AddKeyword(string keyword) { keywords.Add(keyword); return this; }
			public Builder SetGender(Gender gender) { return this; }
			public Builder SetBirthday(DateTime birthday) { return this; }
			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { return this; }
			public Builder AddExtra(string key, string value) { extras[key] = value; return this; }
			public AdRequest Build()
			{
				return new AdRequest { Keywords = new List<string>(keywords), Extras = new Dictionary<string, string>(extras) };
			}
		}
	}

	public class BannerView
	{
		bool destroyed, shown;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		public void LoadAd(AdRequest request)
		{
			Engine.Later(1, () =>
			{
				if (destroyed) return;
				if (AdLoaded != null) AdLoaded(this, EventArgs.Empty);
			});
		}

		/// <summary>Prints only when the banner's visibility changes.</summary>
		public void Show()
		{
			if (destroyed || shown) return;
			shown = true;
			Engine.Say("[ad] banner shown");
		}

		public void Hide()
		{
			if (destroyed || !shown) return;
			shown = false;
			Engine.Say("[ad] banner hidden");
		}

		public void Destroy()
		{
			if (shown && !destroyed) Engine.Say("[ad] banner hidden");
			destroyed = true;
			shown = false;
		}
	}

	public class InterstitialAd
	{
		bool destroyed, loaded;

		public InterstitialAd(string adUnitId) { }

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		public void LoadAd(AdRequest request)
		{
			Engine.Later(1, () =>
			{
				if (destroyed) return;
				loaded = true;
				if (AdLoaded != null) AdLoaded(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded() { return loaded && !destroyed; }

		/// <summary>Shows a loaded ad once; the player closes it on a later frame.</summary>
		public void Show()
		{
			if (!IsLoaded()) return;
			loaded = false;
			Engine.Say("[ad] interstitial shown");
			Engine.Later(1, () =>
			{
				if (destroyed) return;
				if (AdOpened != null) AdOpened(this, EventArgs.Empty);
				if (AdClosing != null) AdClosing(this, EventArgs.Empty);
				if (AdClosed != null) AdClosed(this, EventArgs.Empty);
			});
		}

		public void Destroy()
		{
			destroyed = true;
			loaded = false;
		}
	}
}
