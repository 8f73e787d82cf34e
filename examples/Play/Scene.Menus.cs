// The start's scene, menus: the map (view 1), stage description (12), stage passed (8), chapter (7),
// shop (5), scores (9), more apps (10), the message window's prefabs and the scene's managers.
using System;
using UnityEngine;

namespace Play
{
	public partial class Scene
	{
		/// <summary>
		/// Builds the home screen into view. The stage markers, player object and clouds are all
		/// under the map before MapPanel is added to it, and FacebookPlayer is wired to parts of
		/// that map.
		/// </summary>
		void BuildHome(Transform view)
		{
			GameObject map = Obj("Map", view, typeof(UIPanel));
			// One marker per stage, so changing MapPanel.STAGE_NUM changes how many are built.
			for (int i = 1; i <= MapPanel.STAGE_NUM; i++)
			{
				GameObject stage = Obj("Stage" + i, map.transform, typeof(StageClickScript));
				// Markers zigzag down the map: odd stages at x -100, even at 100, each 100 lower
				// than the last, so stage 1 is at (-100, 0), stage 2 at (100, -100), stage 3 at
				// (-100, -200).
				stage.transform.localPosition = new Vector3(i % 2 == 0 ? 100 : -100, -(i - 1) * 100, 0);
				Label("stageLabel", stage.transform);
				Sprite("stageBg", stage.transform, "StageOn");
			}
			GameObject player = Obj("Player-Obj", map.transform);
			GameObject musk = Obj("map-Musk", map.transform);
			for (int i = 1; i <= 20; i++) Sprite("muskCloud" + i, musk.transform, "cloud");
			map.AddComponent(typeof(MapPanel));
			// FacebookPlayer sits on its own object under view, yet its name label and icon are
			// made under Player-Obj inside the map.
			FacebookPlayer fp = (FacebookPlayer)Obj("FacebookPlayer", view).AddComponent(typeof(FacebookPlayer));
			fp._playerObj = player;
			fp._playerName = Label("PlayerName-Label", player.transform);
			fp._playerIcon = Add<UITexture>("PlayerIcon", player.transform);
			// Two separate materials on the same shader, told apart only by name, so a texture set
			// on one leaves the other untouched.
			fp._playerMDefault = new Material(Shader.Find("Unlit/Transparent Colored")) { name = "defaultProfile" };
			fp._playerM = new Material(Shader.Find("Unlit/Transparent Colored")) { name = "profile" };
			Obj("Title", view, typeof(UISprite), typeof(GameTitle));
			Obj("Lives-Label", view, typeof(UILabel), typeof(CurrentLivesLabel));
			Obj("LifeTime-Label", view, typeof(UILabel), typeof(CurrentLifeAddTimeLabel));
			Obj("HighScore-Label", view, typeof(UILabel), typeof(HighScoreLabel));
			Button("PlayButton", view, typeof(PlayGameButton), "Play");
			Button("ShopButton", view, typeof(ShopViewButton), "Shop");
			Button("ChartButton", view, typeof(TheChartButton), "Chart");
			Button("GlobalScoresButton", view, typeof(GlobalScoresButtone), "Scores");
			Button("MoreAppsButton", view, typeof(MoreAppButton), "More");
			Button("OptionsButton", view, typeof(OptionsButton), "Options");
			Button("GameCenterButton", view, typeof(GameCenterButton), "Game Center");
			Button("BuyLifeButton", view, typeof(PurchaseLifeButto), "+");
			GameObject coins = Button("BuyCoinsButton", view, typeof(PurchaseCoinsButton), "+");
			Sprite("Sprite (purchaseButton)", coins.transform, "purchaseButton");
		}

		/// <summary>
		/// Fills views 12, 8, 7, 5, 9 and 10 of Views, so those entries must exist before this
		/// runs.
		/// </summary>
		void BuildMenus()
		{
			Transform desc = Views[12].transform;
			// The three star sprites go under the StageDescPanel object itself, while the goal
			// label and buttons sit beside it directly under the view.
			StageDescPanel dp = (StageDescPanel)Obj("StageDescPanel", desc).AddComponent(typeof(StageDescPanel));
			dp._star1 = Sprite("Star1", dp.transform, "starOff");
			dp._star2 = Sprite("Star2", dp.transform, "starOff");
			dp._star3 = Sprite("Star3", dp.transform, "starOff");
			// No boost can be chosen, so starting a stage costs nothing.
			Obj("BoostPanel", desc, typeof(BoostPanel));
			Obj("Goal-Label", desc, typeof(UILabel), typeof(StageTargetBannerText));
			Button("NewGameButton", desc, typeof(NewGameButton), "Play");
			Button("CloseButton", desc, typeof(StageDescribeCloseButton), "X");

			Transform pass = Views[8].transform;
			StagePassPanel sp = (StagePassPanel)Obj("StagePassPanel", pass).AddComponent(typeof(StagePassPanel));
			sp._star1 = Sprite("Star1", sp.transform, "starOff");
			sp._star2 = Sprite("Star2", sp.transform, "starOff");
			sp._star3 = Sprite("Star3", sp.transform, "starOff");
			// Only the stage pass stars are scaled to 90 by 90; the description panel's stars keep
			// the scale Sprite gives them.
			foreach (UISprite s in new[] { sp._star1, sp._star2, sp._star3 }) s.transform.localScale = new Vector3(90, 90, 1);
			sp._stageScoreLabel = Label("Score-Label", sp.transform);
			sp._highScoreLabel = Label("Best-Label", sp.transform);
			sp._newRecordSprite = Sprite("NewRecord", sp.transform, "newRecord");
			Button("NextButton", pass, typeof(ContinueGoButton), "Next");
			Button("BackButton", pass, typeof(ContinueBackButton), "Back");

			Transform chapter = Views[7].transform;
			Obj("ChapterIcon", chapter, typeof(UISprite), typeof(ChapterIcon));
			Obj("Chapter-Label", chapter, typeof(UILabel), typeof(ChapterLabel));
			Obj("Congratulations-Label", chapter, typeof(UILabel), typeof(CongratulationsLabel));
			Button("OKButton", chapter, typeof(ChapterOKButton), "OK");
			Button("NextButton", chapter, typeof(ContinueGoButton), "Next");
			Button("BackButton", chapter, typeof(ContinueBackButton), "Back");

			Transform shop = Views[5].transform;
			PurchaseButtons(shop);
			Button("BackButton", shop, typeof(StoreBackButton), "Back");
			Button("RestoreButton", shop, typeof(StoreEnableButton), "Restore");
			Button("RemoveAdButton", shop, typeof(StoreRemoveIADButton), "Remove ads");
			Button("ObtainCoinsButton", shop, typeof(ObtainCornsButton), "Get coins");

			Transform scores = Views[9].transform;
			// Three boards share the scores view, each with its own grid child: the global board
			// with an ad row template, top scores, and local scores.
			GameObject global = Obj("GlobalLeaderBoard", scores);
			Obj("grid", global.transform, typeof(UIGrid));
			GlobalLeaderBoardPanel gp = (GlobalLeaderBoardPanel)global.AddComponent(typeof(GlobalLeaderBoardPanel));
			GameObject ad = Obj("AdRow", null, typeof(AdsAppClick));
			Label("Name-Label", ad.transform); Label("Price-Label", ad.transform);
			Sprite("App-Icon", ad.transform); Sprite("App-bookmark", ad.transform);
			gp.adsItemPrefab = Prefab(ad);
			GameObject top = Obj("TopScores", scores);
			Obj("grid", top.transform, typeof(UIGrid));
			GameOverLeaderPanel op = (GameOverLeaderPanel)top.AddComponent(typeof(GameOverLeaderPanel));
			GameObject row = Obj("ScoreRow", null);
			foreach (string n in new[] { "Rank-Label", "Name-Label", "Score-Label", "Country-Label" }) Label(n, row.transform);
			op.itemPrefab = Prefab(row);
			// The local board is given the same ScoreRow template as TopScores, so a change to
			// that row shows in both.
			GameObject local = Obj("LocalLeaderBoard", scores);
			Obj("grid", local.transform, typeof(UIGrid));
			((LocalLeaderBoardPanel)local.AddComponent(typeof(LocalLeaderBoardPanel))).itemPrefab = op.itemPrefab;
			Obj("MyHighScore-Label", scores, typeof(UILabel), typeof(MyHighScore));
			Obj("MyNickName-Label", scores, typeof(UILabel), typeof(MyNickName));
			Obj("MyRanks-Label", scores, typeof(UILabel), typeof(MyRanks));
			Button("LocalScoresButton", scores, typeof(LocalScoresButton), "Local");
			Button("RefreshButton", scores, typeof(RefreshRanksButton), "Refresh");
			Button("BackButton", scores, typeof(StoreBackButton), "Back");

			Transform more = Views[10].transform;
			// Apps 1 to 3 get appId "1", "2" and "3" and captions App 1 to App 3. The script is
			// read back from what Button returns; were it not there, the cast would give null and
			// setting appId would throw.
			for (int i = 1; i <= 3; i++)
				((MoreAppItemClick)Button("App" + i, more, typeof(MoreAppItemClick), "App " + i).GetComponent(typeof(MoreAppItemClick))).appId = i.ToString();
			Button("BackButton", more, typeof(StoreBackButton), "Back");
		}

		/// <summary>
		/// Makes one buyButton sprite object per PurchaseType value, named after it, in ascending
		/// order of the values Enum.GetValues returns. It builds both the shop's buttons and the
		/// coin store's, so a new PurchaseType shows up in both, and PURCHASE_EXT_LIFE, itself one
		/// of the values, gets a button in each beside the one LifeStore gets.
		/// </summary>
		static void PurchaseButtons(Transform parent)
		{
			foreach (PurchaseCoinsButtonFruitSplash.PurchaseType t in Enum.GetValues(typeof(PurchaseCoinsButtonFruitSplash.PurchaseType)))
			{
				GameObject b = Obj(t.ToString(), parent, typeof(UISprite));
				Get<UISprite>(b).spriteName = "buyButton";
				((PurchaseCoinsButtonFruitSplash)b.AddComponent(typeof(PurchaseCoinsButtonFruitSplash)))._purchaseType = t;
			}
		}

		/// <summary>
		/// Fills every window template field of mw. Each window is finished first, and the closing
		/// loop passes them all to Prefab and discards what it returns, so the fields hold the very
		/// objects built here.
		/// </summary>
		void BuildWindows(MessageWindow mw)
		{
			mw.warningWindowPrefab = Window("WarningWindow", "Message-Label", typeof(MessageOKButton), typeof(MessageNOButton));
			mw.messageWindowPrefab = Window("MessageWindow", "Message-Label", typeof(MessageOKButton), typeof(MessageNOButton));
			GameObject coins = Window("CoinStore", null);
			PurchaseButtons(coins.transform);
			// UIButtonMessage sends functionName to target, so the coin store's close button calls
			// PurchaseClose on mw's own object.
			UIButtonMessage close = (UIButtonMessage)Button("CloseButton", coins.transform, typeof(UIButtonMessage), "X").GetComponent(typeof(UIButtonMessage));
			close.target = mw.gameObject;
			close.functionName = "PurchaseClose";
			mw.goldCornsPurchaseWindowPrefab = coins;
			GameObject lifeStore = Window("LifeStore", null, typeof(PurchaseLifeClose), typeof(PurchaseCoinsButton));
			GameObject ext = Obj("PURCHASE_EXT_LIFE", lifeStore.transform, typeof(UISprite));
			((PurchaseCoinsButtonFruitSplash)ext.AddComponent(typeof(PurchaseCoinsButtonFruitSplash)))._purchaseType = PurchaseCoinsButtonFruitSplash.PurchaseType.PURCHASE_EXT_LIFE;
			// Window names each button after its script type, so the PurchaseCoinsButton made for
			// LifeStore is found by that name here.
			Sprite("Sprite (purchaseButton)", lifeStore.transform.FindChild("PurchaseCoinsButton"), "purchaseButton");
			mw.lifePurchaseWindowPrefab = lifeStore;
			mw.stageFailedWindowPrefab = Window("StageFailed", null, typeof(StageFailReplayButton), typeof(StageFailPlayOnButton), typeof(StageFailCloseButton), typeof(StageFailHomeButton));
			mw.pauseWindowPrefab = Window("PauseWindow", null, typeof(PauseResumeButton), typeof(PauseRestartButton), typeof(PauseBackButton));
			mw.reviewWindowPrefab = Window("ReviewWindow", null, typeof(ReviewWindowOKButton), typeof(ReviewWindowLaterButton), typeof(ReviewWindowNeverButton));
			GameObject friend = Window("FriendRequest", "Message-Label");
			Label("FriendName-Label", friend.transform);
			Button("YESButton", friend.transform, typeof(FriendAppRequestOKButton));
			Label("YESButton-Label", friend.transform, "YES");
			Button("NOButton", friend.transform, typeof(FriendAppRequestNOButton));
			Label("NOButton-Label", friend.transform, "NO");
			Add<UITexture>("FriendProfile-Texture", friend.transform);
			mw.friendAppRequestWindowPrefab = friend;
			GameObject setting = Window("SettingWindow", null, typeof(OptionsBackButton));
			GameObject options = Obj("OptionsPanel", setting.transform);
			foreach (string n in new[] { "MagicEffectCheckbox", "BGMCheckbox", "SECheckbox" })
			{
				UICheckbox cb = Add<UICheckbox>(n, options.transform);
				cb.eventReceiver = options;
				// Each checkbox reports to the options object: BGMCheckbox to OnActivateBGM,
				// SECheckbox to OnActivateSE, and any other name, here only MagicEffectCheckbox,
				// to OnActivateMagic. OptionsPanel is added after the loop to that same receiver
				// object.
				cb.functionName = n == "BGMCheckbox" ? "OnActivateBGM" : n == "SECheckbox" ? "OnActivateSE" : "OnActivateMagic";
				cb.checkSprite = Sprite("Checkmark", cb.transform, "checkmark");
			}
			options.AddComponent(typeof(OptionsPanel));
			((MuteButtonClick)Obj("MusicButton", setting.transform, typeof(UISprite), typeof(MuteButtonClick)).GetComponent(typeof(MuteButtonClick)))._forMusic = true;
			// MusicButton gets _forMusic true while SoundButton keeps MuteButtonClick's default,
			// so the two differ only in that flag.
			Obj("SoundButton", setting.transform, typeof(UISprite), typeof(MuteButtonClick));
			mw.settingWindowPrefab = setting;
			GameObject banner = Window("StageTargetBanner", "Label");
			Sprite("SlicedSprite (whiteBg)", banner.transform, "whiteBg");
			mw.stageTargetBannerPrefab = banner;
			// The banner's text is set through FindChild, which finds the label Window made and
			// named Label.
			mw.splashTimeBannerPrefab = Window("SplashTimeBanner", "Label");
			((UILabel)mw.splashTimeBannerPrefab.transform.FindChild("Label").GetComponent(typeof(UILabel))).text = "Splash time!";
			// Templates only once complete, so that all their parts stay outside the scene.
			foreach (GameObject w in new[] { mw.warningWindowPrefab, mw.messageWindowPrefab, coins, lifeStore, mw.stageFailedWindowPrefab, mw.pauseWindowPrefab,
				mw.reviewWindowPrefab, friend, setting, banner, mw.splashTimeBannerPrefab })
				Prefab(w);
		}

		/// <summary>A window template: an optional label and one button per script, named after it.</summary>
		static GameObject Window(string name, string label, params Type[] buttons)
		{
			// Returns the window parentless and not yet passed to Prefab, so callers can still add
			// parts; BuildWindows makes all templates at its end.
			GameObject w = Obj(name, null);
			Sprite("Background", w.transform, "windowBg");
			if (label != null) Label(label, w.transform);
			// Captions drop every Button in the type name: StageFailReplayButton is captioned
			// StageFailReplay, and PurchaseLifeClose, with no Button in it, keeps its full name.
			foreach (Type b in buttons) Button(b.Name, w.transform, b, b.Name.Replace("Button", ""));
			return w;
		}

		/// <summary>
		/// Reads Camera, so it must run once the camera object exists. Managers sit under a root
		/// Managers object, one child each, and the two receivers at the end go at the scene root
		/// instead.
		/// </summary>
		void BuildManagers()
		{
			Managers = Obj("Managers", null);
			Transform m = Managers.transform;
			UIManager ui = (UIManager)Obj("UIManager", m).AddComponent(typeof(UIManager));
			ui.uiCamera = Get<Camera>(Camera);
			MusicManager music = (MusicManager)Obj("MusicManager", m).AddComponent(typeof(MusicManager));
			music.bgm = new AudioClip { name = "bgm" };
			music.buttonClick = new AudioClip { name = "click" };
			music.soundEffects = new AudioClip[41];
			for (int i = 0; i < music.soundEffects.Length; i++) music.soundEffects[i] = new AudioClip { name = "se" + i };
			// Each type here gets a child of Managers named after the type and carrying that
			// component, with no settings.
			foreach (Type t in new[] { typeof(LifeManager), typeof(UserRewardManager), typeof(UserProfileImageManager), typeof(IABConnection),
				typeof(AdBannerManager), typeof(UpsightADS), typeof(ParseConnection), typeof(HighScoreGlobal), typeof(GameCenterConnection), typeof(SkillManager) })
				Obj(t.Name, m, t);
			FloatingTextManager ft = (FloatingTextManager)Obj("FloatingTextManager", m).AddComponent(typeof(FloatingTextManager));
			ft.textPrefab = Prefab("FloatingText", typeof(UILabel));
			Obj("MyUnityGameObjectReceiver", null, typeof(MyUnityGameObjectReceiver));
			Obj("FacebookURLReceiver", null, typeof(FacebookURLReceiver));
		}
	}
}
