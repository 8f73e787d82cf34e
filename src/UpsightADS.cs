using UnityEngine;

/// <summary>
/// Remembers whether Upsight has an interstitial cached. Set when Upsight reports a preload;
/// AdBannerManager clears it after showing one.
/// </summary>
public class UpsightADS : MonoBehaviour {
	private static UpsightADS _instance;

	private bool _adsCached;

	void Start () {
		_instance = this;

		_adsCached = false;
		UpsightManager.contentPreloadSucceededEvent += OnContentPreloadSucceeded;
	}

	// The event is static, so it must not keep calling a destroyed object.
	void OnDestroy () {
		UpsightManager.contentPreloadSucceededEvent -= OnContentPreloadSucceeded;
	}

	static public UpsightADS GetInstance(){
		return _instance;
	}

	public bool ADSCached {
		get { return _adsCached; }
		set { _adsCached = value; }
	}

	private void OnContentPreloadSucceeded(string placementID){
		_adsCached = true;
	}
}
