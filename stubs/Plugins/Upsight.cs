// Plain stand-in for the Upsight (PlayHaven) plugin: preloading content succeeds and raises
// UpsightManager.contentPreloadSucceededEvent on a later frame; a content request prints what would show.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Upsight
{
	public static void init(string androidAppToken, string androidAppSecret, string gcmProjectNumber) { }

	public static void requestAppOpen() { }

	public static void preloadContentRequest(string placementID, Dictionary<string, object> customParams)
	{
		Engine.Later(1, () => UpsightManager.PreloadSucceeded(placementID));
	}

	public static void sendContentRequest(string placementID, bool showsOverlayImmediately, bool shouldAnimate, Dictionary<string, object> customParams)
	{
		Engine.Say("[ad] upsight content shown (" + placementID + ")");
	}
}

public static class UpsightManager
{
	public static event Action<string> contentPreloadSucceededEvent;

	internal static void PreloadSucceeded(string placementID)
	{
		Action<string> handler = contentPreloadSucceededEvent;
		if (handler != null) handler(placementID);
	}
}
