/*
 * Manages ads for one scene object: an AdMob banner at the bottom of the screen and a rotation of
 * three interstitial networks (Chartboost, Upsight, AdMob). Awake decides whether the banner is
 * used, first from a stored flag and then from a screen-aspect test. Start creates the banner,
 * shows or hides it from the stored disabled record, initializes the interstitial networks and
 * starts a country lookup whose result is only saved. Other code reaches the object through
 * GetInstance and toggles the banner with DisableAd and EnableAd, while ShowInterstitialAD shows
 * one cached ad and then refills the caches.
 */
using UnityEngine;

using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;

public class AdBannerManager : MonoBehaviour {
	/// <summary>
	/// PlayerPrefs key for the flag written by CheckCountry: 0 for the listed countries, 1 for any
	/// other. Awake reads it.
	/// </summary>
	private const string RECORD_NAME_ADMOB = "AdFlag";

	private const string MY_AD_LOG     = "MyAdLog"; 
	/// <summary>
	/// PlayerPrefs key for the banner switch, where 1 means ads are disabled. A missing key reads
	/// as 0, so ads start enabled.
	/// </summary>
	private const string RECORD_NAME = "AdDisabled";
	
	/// <summary>
	/// Provider ids that ShowInterstitialAD cycles through in the order 1, 2, 3. Reaching
	/// INTERSTITIAL_TYPE_MAX wraps the cycle back to 1.
	/// </summary>
	private const int INTERSTITIAL_TYPE_CB      = 1;
	private const int INTERSTITIAL_TYPE_UPSIGHT = 2;
	private const int INTERSTITIAL_TYPE_ADMOB   = 3;
	private const int INTERSTITIAL_TYPE_MAX     = 4;
	
	// 添加是否来自Admob的switch
	private int adAdmobFlag;


	// User specifies to display Admob true(Admob), false(iAD)
	bool userAdmob = false;
	
	private string admobBannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
	private string admobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	
	// Banner thing
	private BannerView bannerView;
	
	// Interstitial thing
	private InterstitialAd interstitial;
	
	void Awake(){
		adAdmobFlag = PlayerPrefs.GetInt(RECORD_NAME_ADMOB);
		if (adAdmobFlag == 1) {
			userAdmob = true;
			useriAD = false;
		} else {
			userAdmob = false;
			useriAD = true;
		}

		// Whatever the stored flag chose, useriAD ends false here, so the iAD branches never run
		// and DisableAd and EnableAd act on the banner.
		useriAD = false;

		// Scales the screen to a 640-wide reference and halves the height beyond 960. A 640x1136
		// screen gives (1136-960)/2 = 88, so userAdmob is true; 640x960 gives 0, so it is false.
		// The test passes when height/width is about 1.766 or more, and it replaces the value set
		// from the stored flag.
		if ((Screen.height*640f/Screen.width-960)/2>=85) {
			// ipad
			userAdmob = true;
		} else {
			// iphone
			userAdmob = false;
		}

		adDisabled = PlayerPrefs.GetInt (RECORD_NAME);

		Debug.Log(MY_AD_LOG + "  Awake enter *****");

		if (useriAD && adDisabled != 1) {			
		}
	}

	void Start() {
		// The instance is published here, not in Awake, so GetInstance returns null until this
		// object's Start has run.
		_instance = this;
		// Create a 320x50 banner at the bottom of the screen
		Debug.Log(MY_AD_LOG + "  Start enter *****  userAdmob=" + userAdmob);

		adDisabled = PlayerPrefs.GetInt (RECORD_NAME);
		// bannerView is created only when userAdmob is true. DisableAd, EnableAd and
		// HandleAdLoaded call methods on it under that same condition.
		if (userAdmob) {
			RequestBanner ();
			if (adDisabled == 1)
				bannerView.Hide();
			else
				bannerView.Show();
		}

		// Interstitials are gated by UserManager's AdDisabled flag, not by the banner's adDisabled
		// record.
		InterstitialADInit ();

		Debug.Log(MY_AD_LOG + "  Start enter *****  leave");
		
		// 开始检查人员地区
		StartCoroutine("CheckCountry");
	}
	
	// www 取得服务器数据
	System.Collections.IEnumerator CheckCountry() {
		
		Debug.Log( MY_AD_LOG + "  !!!!!!!! www CheckCountry  starting");
		WWW wwwData = new WWW ("http://api.wipmania.com/");
		yield return wwwData;

		// On a network error the coroutine stops and the stored flag keeps its old value.
		if ( wwwData.error != null) {
			Debug.Log (MY_AD_LOG +"  !!!!!!!! www error:" + wwwData.error);
			yield break;
		}
		
		Debug.Log(MY_AD_LOG + "  !!!!!!!! www succeed   text=" + wwwData.text);
		// Keeps everything after the first "<br>", so "a<br>US" yields "US". With no "<br>",
		// IndexOf gives -1 and the text from index 3 on is used. The matching below is exact and
		// case-sensitive.
		string cID = wwwData.text.Substring (wwwData.text.IndexOf ("<br>")+4);
		
		// The ten listed codes set the flag to 0, and any other value, including one with extra
		// whitespace, sets it to 1.
		if (cID.Equals("US")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("CA")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("AU")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("NZ")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("JP")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("FR")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("DE")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("IT")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("ES")) {
			adAdmobFlag = 0;
		} else if (cID.Equals("GB")) {
			adAdmobFlag = 0;
		} else {
			adAdmobFlag = 1;
		}

		// 记录结果，方面判断
		PlayerPrefs.SetInt (RECORD_NAME_ADMOB, adAdmobFlag);
		// The value is only saved. The running session keeps its userAdmob, and the next Awake
		// reads the flag.
		PlayerPrefs.Save ();
	}
	
	/// <summary>
	/// Holds 1 when the stored record disables ads. Awake and Start read it, and DisableAd and
	/// EnableAd change it.
	/// </summary>
	int adDisabled;
	public static bool WillDisplayAD(){
		return false;
	}
	
	public void iADConnectStart(){
		if (useriAD && adDisabled == 1 ) {		
			return;
		}
	}
	
	
	/// <summary>
	/// Start fills this single static slot, so a second manager's Start would replace it.
	/// </summary>
	private static AdBannerManager _instance = null;

	private bool useriAD = true;
	private bool requesting = false;

	public static AdBannerManager GetInstance() {
		return _instance;
	}
	
	/// <summary>
	/// Reads the stored record directly, so it works before Start and returns false when the key
	/// was never written.
	/// </summary>
	public static bool IsAdDisabled() {
		int result = 0;
		result = PlayerPrefs.GetInt( RECORD_NAME);
		
		if (result==1) {
			return true;
		} 
		return false;
	}
	
	/// <summary>
	/// Persists the choice first, then hides the banner. Because Awake forces useriAD to false, the
	/// userAdmob branch is taken, and it needs the bannerView created in Start.
	/// </summary>
	public void DisableAd() {
		adDisabled = 1;
		// 才记入
		PlayerPrefs.SetInt( RECORD_NAME, adDisabled);
		PlayerPrefs.Save();

		if (useriAD) {
		} else if (userAdmob) {
			bannerView.Hide();
		}
	}

	/// <summary>
	/// Mirrors DisableAd: it stores 0 and shows the banner under the same conditions.
	/// </summary>
	public void EnableAd() {
		adDisabled = 0;
		// 才记入
		PlayerPrefs.SetInt( RECORD_NAME, adDisabled);
		PlayerPrefs.Save();
		
		if (useriAD) {
		} else if (userAdmob) {
			bannerView.Show();
		}
	}
	
	/// <summary>
	/// Runs once from Start. When ads are off here, no interstitial object is created, and later
	/// reads of interstitial depend on RequestInterstitial having run.
	/// </summary>
	private void InterstitialADInit() {
		// NOTA BENE! For optimization, you should precache any interstitials 
		// a few minutes or so before they will be used
		if ( UserManager.GetInstance().AdDisabled==false) {
			// chartboost
			Chartboost.CBBinding.init();
			Debug.Log(MY_AD_LOG + "  @@@@@@@@@@@@@@@@@@@@@@@@@@@@  Start  call CBBinding init");
			Chartboost.CBBinding.cacheInterstitial("default");
			
			// Upsight
			Upsight.init("YOUR_UPSIGHT_TOKEN", 
			             "YOUR_UPSIGHT_SECRET", 
			             null);
			Upsight.requestAppOpen();
			
			
			// Admob
			RequestInterstitial();
		}
	}
	
	private void PrecacheInterstitialAD( int adType) {
		switch (adType) {
			case INTERSTITIAL_TYPE_CB:
			break;
			
			case INTERSTITIAL_TYPE_UPSIGHT:
			break;
			
			case INTERSTITIAL_TYPE_ADMOB:
			break;
		}
	}

	/// <summary>
	/// Tries up to three providers, starting at interstitialNextType, and shows the first one that
	/// has a cached ad. It then requests new ads according to which provider was shown.
	/// </summary>
	public void ShowInterstitialAD() {
		if ( UserManager.GetInstance().AdDisabled==true ) {
			return;
		}

		Debug.Log (MY_AD_LOG + "  MMMMMMMMMMM  ShowInterstitialAD  enter  interstitialNextType=" + interstitialNextType);
		Debug.Log (MY_AD_LOG + "  MMMMMMMMMMM  CB cache = " + Chartboost.CBBinding.hasCachedInterstitial("default"));
		Debug.Log (MY_AD_LOG + "  MMMMMMMMMMM  Upsight cache = " + UpsightADS.GetInstance().ADSCached);
		Debug.Log (MY_AD_LOG + "  MMMMMMMMMMM  Admob cache = " + interstitial.IsLoaded());

		// 先按类型循环一遍
		int currentNextType = interstitialNextType;
		int loopShowType = 0;  // 0:尚未显示  1:显示cb  2：显示upsight  3:显示admob

		for (int i=0;i<3;i++) {
			switch( currentNextType) {
				case INTERSTITIAL_TYPE_CB:
				
					if ( Chartboost.CBBinding.hasCachedInterstitial("default") ) {
						Debug.Log(MY_AD_LOG + "  ShowInterstitialAD  enter  Displayed Chartboost ==== ");
						
						// Setting i past 3 ends the for loop after this pass, so at most one ad is
						// shown per call.
						i = 100;
						
						// 玩家如果按顺序看了，那么会移动下一个位置
						if ( currentNextType == interstitialNextType ) {
							interstitialNextType ++;
							if (interstitialNextType >= INTERSTITIAL_TYPE_MAX) {
								interstitialNextType = INTERSTITIAL_TYPE_CB; // rewind to begin
							}
						}
						
						Chartboost.CBBinding.showInterstitial("default");
						loopShowType = INTERSTITIAL_TYPE_CB;
					}
				break;
				
				case INTERSTITIAL_TYPE_UPSIGHT:
					if (UpsightADS.GetInstance().ADSCached) {
						Debug.Log(MY_AD_LOG + "  ShowInterstitialAD  enter  Displayed Upsight ==== ");
						i = 100;
						// 玩家如果按顺序看了，那么会移动下一个位置
						if ( currentNextType == interstitialNextType ) {
							interstitialNextType ++;
							if (interstitialNextType >= INTERSTITIAL_TYPE_MAX) {
								interstitialNextType = INTERSTITIAL_TYPE_CB; // rewind to begin
							}
						}
						
						Debug.Log(MY_AD_LOG + "  Has cached playhaven ads. Display it");
						Upsight.sendContentRequest("bootup",true,true,null);
						// Marks the Upsight content as used, so later checks don't treat it as
						// ready.
						UpsightADS.GetInstance().ADSCached = false;
						loopShowType = INTERSTITIAL_TYPE_UPSIGHT;
					}
				
					break;
				
				case INTERSTITIAL_TYPE_ADMOB:
					if ( interstitial.IsLoaded()) {
						Debug.Log(MY_AD_LOG + "  ShowInterstitialAD  enter  Displayed AdMob ==== ");
						i = 100;
						// 玩家如果按顺序看了，那么会移动下一个位置
						if ( currentNextType == interstitialNextType ) {
							interstitialNextType ++;
							if (interstitialNextType >= INTERSTITIAL_TYPE_MAX) {
								interstitialNextType = INTERSTITIAL_TYPE_CB; // rewind to begin
							}
						}
						
						interstitial.Show();
						loopShowType = INTERSTITIAL_TYPE_ADMOB;
					}
					break;
			}

			// Still runs after a show, but i is then past 3, so the loop stops anyway.
			currentNextType ++;
			if (currentNextType >= INTERSTITIAL_TYPE_MAX) {
				currentNextType = INTERSTITIAL_TYPE_CB; // rewind to begin
			}
		}
		
		
		
		// 执行预取任务
		switch (loopShowType) {
		
			// 三个都没有命中 cache all
			case 0:
				Debug.Log(MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache all ADS");
				RequestInterstitial();
				Chartboost.CBBinding.cacheInterstitial("default");
				Upsight.preloadContentRequest("bootup",null);
				break;
			// After a Chartboost show, every provider lacking a cached ad is refilled, Chartboost
			// included.
			case INTERSTITIAL_TYPE_CB:
				Debug.Log(MY_AD_LOG + "  MMMMMMMMMMM  start cache CB and Upsight and Admob");
				if ( Chartboost.CBBinding.hasCachedInterstitial("default")==false) {
					Debug.Log( MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache CB");
					Chartboost.CBBinding.cacheInterstitial("default");
				}
				
				if ( UpsightADS.GetInstance().ADSCached == false) {
					Debug.Log(MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache Upsight");
					Upsight.preloadContentRequest("bootup",null);
				}
				
				if ( interstitial.IsLoaded()==false) {
					Debug.Log(MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache Admob");
					RequestInterstitial ();
				}
				break;
			// After an Upsight show, Upsight is not preloaded here; only Chartboost and AdMob are
			// refilled if empty.
			case INTERSTITIAL_TYPE_UPSIGHT:
				Debug.Log(MY_AD_LOG + "  MMMMMMMMMMM  start cache CB and Admob");
				if ( Chartboost.CBBinding.hasCachedInterstitial("default")==false) {
					Debug.Log(MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache CB");
					Chartboost.CBBinding.cacheInterstitial("default");
				}
				
				if ( interstitial.IsLoaded()==false) {
					Debug.Log(MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache ADmob");
					RequestInterstitial ();
				}
				break;
			// After an AdMob show, only Chartboost and Upsight are refilled here. A new AdMob
			// interstitial is requested by HandleInterstitialClosed.
			case INTERSTITIAL_TYPE_ADMOB:
				Debug.Log(MY_AD_LOG + "  MMMMMMMMMMM  start cache CB and Upsight");
				if ( Chartboost.CBBinding.hasCachedInterstitial("default")==false) {
					Debug.Log(MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache CB");
					Chartboost.CBBinding.cacheInterstitial("default");
				}
				
				if ( UpsightADS.GetInstance().ADSCached ==false) {
					Debug.Log(MY_AD_LOG + "  _+_+_+_+_+_+_+_+  start cache UPsight");
					Upsight.preloadContentRequest("bootup",null);
				}
				break;
		}
	}
	
	/// <summary>
	/// Destroying the previous banner first keeps one banner with one set of handlers.
	/// HandleAdFailedToLoad calls this method, so each failure immediately builds and loads a new
	/// banner, with no delay or count.
	/// </summary>
	private void RequestBanner() {
		Debug.Log (MY_AD_LOG + "  RequestBanner enter---");
		
		if (bannerView != null) {
			bannerView.Destroy();
			bannerView = null;
		}
		
		// Create a 320x50 banner at the bottom of the screen.
		bannerView = new BannerView(admobBannerId, AdSize.Banner, AdPosition.Bottom);

		// Register for ad events.
		bannerView.AdLoaded += HandleAdLoaded;
		bannerView.AdFailedToLoad += HandleAdFailedToLoad;
		bannerView.AdOpened += HandleAdOpened;
		bannerView.AdClosing += HandleAdClosing;
		bannerView.AdClosed += HandleAdClosed;
		bannerView.AdLeftApplication += HandleAdLeftApplication;
		
		// Load a banner ad.
		bannerView.LoadAd(createAdRequest());
	}
	
	/// <summary>
	/// Follows the same replace-then-load pattern as RequestBanner. It is called at init, from
	/// ShowInterstitialAD's refill and after each interstitial closes.
	/// </summary>
	private void RequestInterstitial() {
		Debug.Log(MY_AD_LOG + "  RequestInterstitial  enter");
		
		if (interstitial != null) {
			interstitial.Destroy();
			interstitial = null;
		}
		
		// Create an interstitial.
		interstitial = new InterstitialAd(admobInterstitialId);
		
		// Register for ad events.
		interstitial.AdLoaded += HandleInterstitialLoaded;
		interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.AdOpened += HandleInterstitialOpened;
		interstitial.AdClosing += HandleInterstitialClosing;
		interstitial.AdClosed += HandleInterstitialClosed;
		interstitial.AdLeftApplication += HandleInterstitialLeftApplication;
		
		// Load an interstitial ad.
		interstitial.LoadAd (createAdRequest ());
	}
	
	// Returns an ad request with custom ad targeting.
	private AdRequest createAdRequest() {
		// Every banner and interstitial request carries the same keyword, targeting fields,
		// child-directed flag set to false and one extra.
		return new AdRequest.Builder()
			.AddKeyword("game")
				.SetGender(Gender.Male)
					.SetBirthday(new DateTime(1985, 1, 1))
						.TagForChildDirectedTreatment(false)
							.AddExtra("color_bg", "9B30FF")
								.Build();
	}
	
	private void ShowInterstitial() {
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		} else {
			print("Interstitial is not ready yet.");
		}
	}
	
	#region Banner callback handlers
	
	public void HandleAdLoaded(object sender, EventArgs args) {
		print("HandleAdLoaded event received.");
		// Shows the banner only while banners are used and not disabled, so a banner hidden in
		// Start stays hidden after it loads.
		if (userAdmob && adDisabled != 1) {
			bannerView.Show ();
		}
	}

	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		print("HandleFailedToReceiveAd event received with message: " + args.Message);

		// 请求重新
		RequestBanner ();
	}

	public void HandleAdOpened(object sender, EventArgs args) {
		print("HandleAdOpened event received");
	}

	void HandleAdClosing(object sender, EventArgs args) {
		print("HandleAdClosing event received");
	}

	public void HandleAdClosed(object sender, EventArgs args) {
		print("HandleAdClosed event received");
	}

	public void HandleAdLeftApplication(object sender, EventArgs args) {
		print("HandleAdLeftApplication event received");
	}
	
	#endregion
	
	
	
	#region Interstitial callback handlers
	
	/// <summary>
	/// The provider to try first on the next ShowInterstitialAD call; its value is always 1, 2 or
	/// 3.
	/// </summary>
	private int interstitialNextType = INTERSTITIAL_TYPE_CB;
	
	public void HandleInterstitialLoaded(object sender, EventArgs args) {
		Debug.Log (MY_AD_LOG + "  HandleInterstitialLoaded event received.");
		print("HandleInterstitialLoaded event received.");
	}
	
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		Debug.Log (MY_AD_LOG + "  HandleInterstitialFailedToLoad event received with message: " + args.Message);
		print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}
	
	public void HandleInterstitialOpened(object sender, EventArgs args) {
		print("HandleInterstitialOpened event received");
	}
	
	void HandleInterstitialClosing(object sender, EventArgs args) {
		print("HandleInterstitialClosing event received");
	}
	
	public void HandleInterstitialClosed(object sender, EventArgs args) {
		print("HandleInterstitialClosed event received");
		// Starts loading a new AdMob interstitial once the shown one closes, so IsLoaded can turn
		// true for the next ShowInterstitialAD.
		RequestInterstitial();
	}
	
	public void HandleInterstitialLeftApplication(object sender, EventArgs args) {
		print("HandleInterstitialLeftApplication event received");
	}
	
	#endregion
}
