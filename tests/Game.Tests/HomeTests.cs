// Home, lives, coins, store, ads, options, review, windows and saved progress, through the
// start's scene; the command files in home/ are run as the host runs them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class HomeTests
	{
		// ---------- helpers

		static string Run(Game g, string file, [CallerFilePath] string here = "")
		{
			// Host output goes to a fresh writer before any command runs, so the returned text
			// holds only what this file's commands printed.
			StringWriter output = new StringWriter();
			g.Host.Out = output;
			// The path is built from the directory of this source file, which CallerFilePath fills
			// in at compile time, so the command files are read beside the tests and not beside
			// the build output; each line goes to Host.Run in order.
			foreach (string line in File.ReadLines(Path.Combine(Path.GetDirectoryName(here), "home", file))) g.Host.Run(line);
			return output.ToString();
		}

		// The last view the command file's show printed.
		static string LastShow(string output) { return output.Substring(output.LastIndexOf("view: ")); }

		/// <summary>
		/// AnswerPaid is reset in finally, so an assertion that throws inside the action still
		/// leaves later purchases answered as unpaid.
		/// </summary>
		static void Paid(Action purchases)
		{
			AndroidPurchases.AnswerPaid = true;
			try { purchases(); }
			finally { AndroidPurchases.AnswerPaid = false; }
		}

		/// <summary>
		/// Only writes and saves the life records; the game reads them when a test calls Restart
		/// afterwards.
		/// </summary>
		static void SaveLives(int count, int max, DateTime last)
		{
			PlayerPrefs.SetInt("LifeCountRecord", count);
			PlayerPrefs.SetInt("LifeMaxCountRecord", max);
			// The time is stored with DateTime.ToString, so it uses the current culture's format.
			PlayerPrefs.SetString("LastLifeTimeRecord", last.ToString());
			PlayerPrefs.Save();
		}

		static int Lives { get { return LifeManager.GetInstance().CurrentLives; } }

		/// <summary>
		/// Counts every billing message said so far, so the tests compare it with the number of
		/// purchase dialogs they expect.
		/// </summary>
		static int Billed { get { return Engine.Said.Count(s => s.StartsWith("[billing]")); } }

		// Plays stage 1 with one move left, so linking a line loses it, and closes the failed window.
		static void LoseAndClose(Game g)
		{
			g.Click("PlayButton");
			// The move count is set after the stage has opened, so the one drag below uses the
			// last move and fails the stage.
			StageManager.GetInstance().StageMoves = 1;
			// Three neighbouring cells in one line make a link that spends that single move.
			g.Host.Drag(new List<int[]> { new[] { 3, 2 }, new[] { 3, 3 }, new[] { 3, 4 } });
			Assert.Contains("StageFailed(Clone)", g.Show());
			g.Click("StageFailed(Clone)/StageFailCloseButton");
			Assert.Contains("view: 1 Home", g.Show());
		}

		// ---------- lives

		[Fact]
		public void PauseExitSpendsALifeAndStartsTheCountdown()
		{
			using (Game g = new Game())
			{
				// A fresh game starts with full lives, so no countdown is running yet.
				Assert.Contains("Home/LifeTime-Label: \"Full\"", g.Show());
				g.Click("PlayButton");
				// The key press opens the pause window; its back button leaves the stage and costs
				// a life.
				g.Host.Key();
				g.Click("PauseWindow(Clone)/PauseBackButton");
				string shown = g.Show();
				Assert.Contains("view: 1 Home", shown);
				Assert.Contains("Home/Lives-Label: \"4\"", shown);
				// The countdown may already have ticked by the time the label is read, so anything
				// from 60:00 down to 59:00 is accepted.
				Assert.Matches("Home/LifeTime-Label: \"(60:00|59:[0-5][0-9])\"", shown);
				// The spent life is saved as well as shown, 5 down to 4.
				Assert.Equal(4, PlayerPrefs.GetInt("LifeCountRecord"));
			}
		}

		[Fact]
		public void WithNoLivesPlayOpensTheLifeStore()
		{
			using (Game g = new Game())
			{
				// The last life time is now, so no life grows back before the restart reads the
				// records.
				SaveLives(0, 5, DateTime.Now);
				g.Restart();
				g.Click("PlayButton");
				// Play stays on Home and opens only the life store.
				Assert.Contains("view: 1 Home\nwindows: LifeStore(Clone)\n", g.Show());
				g.Click("LifeStore(Clone)/PurchaseLifeClose");
				Assert.Contains("windows: none", g.Show());
			}
		}

		[Fact]
		public void LivesGrownWhileAwaySurviveResumeAndRestartUpToTheCap()
		{
			using (Game g = new Game())
			{
				// 185 minutes away with 1 life gives 4 lives after the restart.
				SaveLives(1, 5, DateTime.Now.AddMinutes(-185));
				g.Restart();
				Assert.Equal(4, Lives);
				// Pausing and resuming must not count the time away a second time.
				Engine.Pause(true);
				Engine.Pause(false);
				Assert.Equal(4, Lives);
				// A plain restart still gives 4, so the growth was saved along with a new time.
				g.Restart();
				Assert.Equal(4, Lives);
				Assert.Contains("Home/Lives-Label: \"4\"", g.Show());
				// Three hours from 4 lives stops at the cap of 5.
				SaveLives(4, 5, DateTime.Now.AddHours(-3));
				g.Restart();
				Assert.Equal(5, Lives);
			}
		}

		// ---------- stores and billing

		[Fact]
		public void UnpaidPurchasesShowFailureGrantNothingAndTheWarningCloses()
		{
			using (Game g = new Game())
			{
				// AnswerPaid is false here, so every purchase in stores.txt is refused.
				string output = Run(g, "stores.txt");
				Assert.Contains("Purchase failed! Try it later! RESULT_USER_CANCELED", output);
				Assert.Contains("windows: CoinStore(Clone)\n", LastShow(output));
				// Three purchase dialogs opened, yet coins stay at 200, the cap stays at 5 and ads
				// stay on.
				Assert.Equal(3, Billed);
				Assert.False(Engine.QuitRequested);
				Assert.Equal(200, UserManager.GetInstance().Corns);
				Assert.Equal(5, LifeManager.GetInstance().MaxLives);
				Assert.False(UserManager.GetInstance().AdDisabled);
				Assert.False(IAPConnection.GetInstance().Purchasing);
			}
		}

		[Fact]
		public void PaidPurchasesGrantCoinsTheLifeCapAndAdRemovalForGood()
		{
			using (Game g = new Game())
			{
				Paid(() =>
				{
					g.Click("BuyCoinsButton");
					g.Click("CoinStore(Clone)/PURCHASE_COINS_760");
					Assert.Contains("Purchase succeed. Have fun!!", g.Show());
					g.Click("BuyLifeButton");
					g.Click("LifeStore(Clone)/PURCHASE_EXT_LIFE");
					g.Click("CoinStore(Clone)/REMOVE_AD");
				});
				// The restart proves the purchases were saved: 200 starting coins plus the 760
				// pack give 960, and the life cap rose to 8.
				g.Restart();
				Assert.Contains("lives: 8/8\ncoins: 960", g.Show());
				Assert.True(UserManager.GetInstance().AdDisabled);
				// The user record and the banner manager agree that ads are off.
				Assert.True(AdBannerManager.IsAdDisabled());
			}
		}

		[Fact]
		public void StoreGuardsRefuseASecondPurchaseThePackAt8LivesAndAdRemovalTwice()
		{
			using (Game g = new Game())
			{
				g.Click("BuyCoinsButton");
				GameObject coins140 = g.Host.Find("CoinStore(Clone)/PURCHASE_COINS_140");
				// Both clicks are sent before anything settles, so the second one arrives while
				// the first purchase is still pending.
				coins140.SendMessage("OnClick");
				coins140.SendMessage("OnClick");
				Assert.Contains("Processing previous request. Please wait!", g.Show());
				// Once settled, only one dialog was opened and nothing is left pending.
				g.Host.Settle();
				Assert.Equal(1, Billed);
				Assert.False(IAPConnection.GetInstance().Purchasing);

				// Ads are already removed and lives sit at the 8 cap, so both store guards apply
				// after the restart.
				PlayerPrefs.SetInt("AdDisableRecord", 1);
				SaveLives(8, 8, DateTime.Now);
				g.Restart();
				g.Click("BuyLifeButton");
				g.Click("LifeStore(Clone)/PURCHASE_EXT_LIFE");
				g.Click("BuyCoinsButton");
				g.Click("CoinStore(Clone)/REMOVE_AD");
				// The count reads 0 after the earlier 1, because the restart leaves nothing said
				// before it.
				Assert.Equal(0, Billed);
				// The remove-ads button is drawn dimmed: its red channel is 0.4, checked to 3
				// decimal places.
				Assert.Equal(0.4f, ((UISprite)g.Host.Find("CoinStore(Clone)/REMOVE_AD").GetComponent(typeof(UISprite))).color.r, 3);
			}
		}

		// ---------- ads

		[Fact]
		public void TallScreensShowTheBannerUntilAdRemovalIsBought()
		{
			// The screen size is read when the Game is created, so the variable is set first and
			// cleared in finally for the tests that follow.
			Environment.SetEnvironmentVariable("GAME_SCREEN", "640x1136");
			try
			{
				using (Game g = new Game())
				{
					Assert.Contains("[ad] banner shown", Engine.Said);
					g.Click("BuyCoinsButton");
					g.Click("CoinStore(Clone)/REMOVE_AD");
					Assert.Contains("RESULT_USER_CANCELED", g.Show());
					// A refused purchase leaves the banner up.
					Assert.DoesNotContain("[ad] banner hidden", Engine.Said);
					// The warning is closed before the paid retry.
					g.Click("WarningWindow(Clone)/MessageOKButton");
					Paid(() => g.Click("CoinStore(Clone)/REMOVE_AD"));
					Assert.Equal("[ad] banner hidden", Engine.Said.Last(s => s.Contains("banner")));
					g.Restart();
					// The removal was saved, so after the restart the banner is not shown again.
					Assert.DoesNotContain(Engine.Said, s => s.Contains("banner shown"));
				}
			}
			finally { Environment.SetEnvironmentVariable("GAME_SCREEN", null); }
			// With the default screen, the game never says anything about the banner.
			using (Game g = new Game())
				Assert.DoesNotContain(Engine.Said, s => s.Contains("banner"));
		}

		[Fact]
		public void FailExitSpendsALifeAndShowsAnInterstitialUnlessAdsAreRemoved()
		{
			using (Game g = new Game())
			{
				// The first loss, with ads on, costs a life (5 to 4) and shows an interstitial.
				LoseAndClose(g);
				Assert.Equal(4, Lives);
				Assert.Contains(Engine.Said, s => s.Contains("interstitial shown"));
				// The record is saved before the restart, so the game starts with ads removed.
				PlayerPrefs.SetInt("AdDisableRecord", 1);
				PlayerPrefs.Save();
				g.Restart();
				LoseAndClose(g);
				// The second loss costs another life (4 to 3) but shows no interstitial.
				Assert.Equal(3, Lives);
				Assert.DoesNotContain(Engine.Said, s => s.Contains("interstitial"));
			}
		}

		[Fact]
		public void TheShopsRemoveAdsButtonBuysAdRemoval()
		{
			using (Game g = new Game())
			{
				g.Click("ShopButton");
				g.Click("RemoveAdButton");
				// The shop's button asks billing for the ad-removal product, and the unpaid answer
				// ends the purchase.
				Assert.Contains("[billing] purchase dialog for gq_disablead", Engine.Said);
				Assert.Contains("Purchase failed! Try it later! RESULT_USER_CANCELED", g.Show());
				Assert.False(IAPConnection.GetInstance().Purchasing);
			}
		}

		// ---------- options

		[Fact]
		public void OptionsSwitchMusicAndSoundAndTheChoiceSurvivesRestart()
		{
			using (Game g = new Game())
			{
				// Music is playing when the game starts.
				AudioSource music = (AudioSource)GameObject.Find("MusicManager").GetComponent(typeof(AudioSource));
				Assert.True(music.isPlaying);
				string output = Run(g, "options.txt");
				// options.txt turns music and sound off through the setting window and closes it.
				Assert.Contains("MessageWindow/SettingWindow(Clone)/SoundButton: [checkbox]", output);
				Assert.Contains("windows: none", LastShow(output));
				Assert.False(music.isPlaying);
				g.Restart();
				// The restart reloads the saved choice: music and sound off, magic effect
				// untouched.
				Assert.False(SettingManager.GetInstance().IsBGMEnable());
				Assert.False(SettingManager.GetInstance().IsSEEnable());
				Assert.True(SettingManager.GetInstance().IsMagicEffectEnable());
				Assert.False(((AudioSource)GameObject.Find("MusicManager").GetComponent(typeof(AudioSource))).isPlaying);
				g.Click("OptionsButton");
				string shown = g.Show();
				Assert.Contains("SettingWindow(Clone)/MusicButton: [checkbox]", shown);
				// The checkmarks show the saved choice: none on music, one on magic effect.
				Assert.DoesNotContain("BGMCheckbox/Checkmark", shown);
				Assert.Contains("MagicEffectCheckbox/Checkmark", shown);
			}
		}

		[Fact]
		public void MusicMutedByItsButtonIsHeardWhenItsCheckboxTurnsItOn()
		{
			using (Game g = new Game())
			{
				g.Click("OptionsButton");
				// The buttons mute both channels; the window is then closed and reopened before
				// the checkboxes switch them back on.
				g.Click("SettingWindow(Clone)/MusicButton");
				g.Click("SettingWindow(Clone)/SoundButton");
				g.Click("SettingWindow(Clone)/OptionsBackButton");
				g.Click("OptionsButton");
				g.Click("SettingWindow(Clone)/OptionsPanel/BGMCheckbox");
				g.Click("SettingWindow(Clone)/OptionsPanel/SECheckbox");
				// The music's source comes first; the effect channels follow it.
				Component[] sources = GameObject.Find("MusicManager").GetComponents(typeof(AudioSource));
				AudioSource music = (AudioSource)sources[0];
				Assert.True(music.isPlaying);
				Assert.True(music.volume > 0);
				// The effect channel is heard again too.
				Assert.True(((AudioSource)sources[1]).volume > 0);
			}
		}

		// ---------- review

		static bool ReviewAsked(Game g)
		{
			// A review can only be asked when stage 10 starts through a new game.
			g.Click("Stage10");
			g.Click("NewGameButton");
			return g.Show().Contains("ReviewWindow(Clone)");
		}

		[Fact]
		public void ReviewOnStage10LaterOnlyClosesAndOKPaysOnce()
		{
			using (Game g = new Game())
			{
				// Stage 10 is unlocked before the restart, so the map lets it be chosen.
				StageManager.SetStageLocked(10, false);
				g.Restart();
				Assert.True(ReviewAsked(g));
				// Later only closes the window, so the prompt comes back after the restart.
				g.Click("ReviewWindow(Clone)/ReviewWindowLaterButton");
				Assert.DoesNotContain("ReviewWindow", g.Show());
				g.Restart();
				Assert.True(ReviewAsked(g));
				g.Click("ReviewWindow(Clone)/ReviewWindowOKButton");
				// OK pays once: 200 + 140 = 340.
				Assert.Equal(340, UserManager.GetInstance().Corns);
				Assert.Contains(Engine.Said, s => s.StartsWith("[open url] itms-apps://") && s.Contains("viewContentsUserReviews"));
				g.Restart();
				// After OK the prompt stops and the coins stay at 340.
				Assert.False(ReviewAsked(g));
				Assert.Equal(340, UserManager.GetInstance().Corns);
			}
		}

		[Fact]
		public void ReviewNeverStopsThePromptWithoutCoins()
		{
			using (Game g = new Game())
			{
				StageManager.SetStageLocked(10, false);
				g.Restart();
				Assert.True(ReviewAsked(g));
				// Never stops the prompt without paying, so the coins stay at 200.
				g.Click("ReviewWindow(Clone)/ReviewWindowNeverButton");
				g.Restart();
				Assert.False(ReviewAsked(g));
				Assert.Equal(200, UserManager.GetInstance().Corns);
			}
		}

		// ---------- map, navigation, saved progress, title

		[Fact]
		public void MapShowsLocksStarsCloudsFocusesTheNextStageAndTheDescriptionReturnsToIt()
		{
			using (Game g = new Game())
			{
				// Stages 1 to 21 are unlocked, stage 7 has 1 star, the rest have 3, and 20 is the
				// highest reached.
				for (int i = 1; i <= 21; i++) PlayerPrefs.SetInt("StageLockRecord" + i, 0);
				for (int i = 1; i <= 20; i++) PlayerPrefs.SetInt("StarLockRecord" + i, i == 7 ? 1 : 3);
				PlayerPrefs.SetInt("HighestStageRecord", 20);
				PlayerPrefs.Save();
				g.Restart();
				Assert.Contains("map: 1-6:StageStar3 7:StageStar1 8-20:StageStar3 21:StageOn 22-100:StageOff  clouds: 16", g.Show());
				// The map is scrolled to focus the next stage, 21.
				Assert.Equal(2000f, GameObject.Find("Map").transform.localPosition.y);
				// Stage 22 is still locked, so clicking it stays on Home.
				g.Click("Stage22");
				Assert.Contains("view: 1 Home", g.Show());
				g.Click("Stage21");
				Assert.Contains("view: 12 StageDescription", g.Show());
				g.Click("StageDescription/CloseButton");
				Assert.Contains("view: 1 Home", g.Show());
			}
		}

		[Fact]
		public void NavigationReachesShopMoreAppsAndScores()
		{
			using (Game g = new Game())
			{
				string output = Run(g, "navigation.txt");
				// Splitting on the view text gives one more piece than there are matches, so this
				// counts two visits to the shop.
				Assert.Equal(2, output.Split("view: 5 Shop").Length - 1);
				Assert.Contains("view: 9 GlobalScores", output);
				Assert.Contains("GlobalLeaderBoard/grid/AdRow(Clone)/Name-Label: \"Hex Maze\"", output);
				Assert.StartsWith("view: 1 Home", LastShow(output));
				Assert.Contains("[open url] itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=2", Engine.Said);
				// The local board stays empty.
				Assert.Equal(0, GameObject.Find("LocalLeaderBoard/grid").transform.childCount);
				// Clicking the second row of the global board opens that app's store page.
				GameObject.Find("GlobalLeaderBoard/grid").transform.GetChild(1).gameObject.SendMessage("OnClick");
				Assert.Equal("[open url] itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=6", Engine.Said.Last());
			}
		}

		[Fact]
		public void UserRecordAndStageProgressSurviveRestart()
		{
			using (Game g = new Game())
			{
				UserManager u = UserManager.GetInstance();
				u.SetUserName("Zoë");
				u.SetNewHighScore(1234);
				u.Stage = 5;
				u.AddCorns(50);
				StageManager.SetStageLocked(5, false);
				StageManager.SetStageStars(5, 2);
				StageManager.SetStageScore(5, 999);
				g.Restart();
				// The instance is fetched again so the checks read it as the restarted game holds
				// it.
				u = UserManager.GetInstance();
				Assert.Contains("Home/HighScore-Label: \"Zoë\"\n", g.Show());
				Assert.Equal(1234, u.GetHighScore());
				// 200 starting coins plus 50 give 250.
				Assert.Contains("coins: 250  stage: 5", g.Show());
				Assert.Contains(" 5:StageStar2 ", g.Show());
				Assert.Equal(999, StageManager.StageScore(5));
			}
		}

		[Fact]
		public void TheTitleFollowsTheSystemLanguage()
		{
			using (Game g = new Game())
			{
				Assert.Contains("Home/Title: [Title-en]", g.Show());
				CultureInfo ui = CultureInfo.CurrentUICulture;
				// The culture is restored in finally, so later tests keep the original language.
				CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
				try
				{
					g.Restart();
					Assert.Contains("Home/Title: [Title]", g.Show());
				}
				finally { CultureInfo.CurrentUICulture = ui; }
			}
		}
	}
}
