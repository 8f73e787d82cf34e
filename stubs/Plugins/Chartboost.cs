// Plain stand-in for the Chartboost plugin's CBBinding: caching an interstitial succeeds on a later frame;
// showing prints what would show and uses the cached ad up.
using System.Collections.Generic;
using UnityEngine;

namespace Chartboost
{
	public class CBBinding
	{
		static readonly HashSet<string> cached = new HashSet<string>();

		public static void init() { }

		public static void cacheInterstitial(string location)
		{
			Engine.Later(1, () => cached.Add(location));
		}

		public static bool hasCachedInterstitial(string location) { return cached.Contains(location); }

		public static void showInterstitial(string location)
		{
			if (!cached.Remove(location)) return;
			Engine.Say("[ad] chartboost interstitial shown (" + location + ")");
		}
	}
}
