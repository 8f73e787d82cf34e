// The start's scene, board part: the "GameEngine" object with its prefabs, and the game view (2)
// with its score, banner and next-stage panels.
using System;
using UnityEngine;

namespace Play
{
	public partial class Scene
	{
		/// <summary>
		/// Set by BuildGameEngine to the GameEngine component it creates; stays null until that has
		/// run.
		/// </summary>
		public GameEngine Board;

		/// <summary>
		/// Reads Camera, so the camera object must exist before this runs. The GameEngine object
		/// sits at the scene root with no parent, and its component gets the grid size, tile size,
		/// cube speed and every prefab it spawns.
		/// </summary>
		void BuildGameEngine()
		{
			GameObject ge = Obj("GameEngine", null);
			GameObject anchor = Obj("Anchor", ge.transform);
			Obj("GamePanel", anchor.transform, typeof(UIPanel));
			Obj("BackgroundPanel", anchor.transform, typeof(UIPanel));
			Board = (GameEngine)ge.AddComponent(typeof(GameEngine));
			Board.row = 9;
			Board.colum = 7;
			// The 90-unit tiles match the 90-unit width CubePrefab gives CubeLine, so keep the two
			// in step.
			Board.tileWidth = 90;
			Board.tileHeight = 90;
			Board._cubeMoveSpeed = 1200;
			Board._camera = Get<Camera>(Camera);
			Board.cubePrefab = CubePrefab();
			Board.cubeBackgroundPrefab = Prefab("CubeBackground", typeof(UISprite));
			Board.cubePowerPrefab = Prefab("CubePower", typeof(UISprite));
			Board.cubePowerPiecePrefab = Prefab("CubePowerPiece", typeof(UISprite), typeof(CubePowerPieceScript));
			Board.splashTimeBulletPrefab = Prefab("SplashTimeBullet", typeof(UISprite), typeof(SplashTimeBulletScript));
			Board.starScaleInPrefab = Prefab("StarScaleIn", typeof(UISprite), typeof(StarScaleInEffect));
			// Only this plain prefab gets a sprite name here; CubeBackground, CubePower and the
			// others keep whatever sprite Prefab leaves them with.
			Get<UISprite>(Board.starScaleInPrefab).spriteName = "star";
			Board.starScaleOutPrefab = Effect("StarScaleOut", "starBang");
			Board.whiteSquareScaleOutPrefab = Effect("WhiteSquareScaleOut", "whiteSquare");
			// Unlike the Effect helper, this gets the random-direction component alone, with no
			// drift component and no sprite name.
			Board.DestroyWallEffectPrefab = Prefab("DestroyWallEffect", typeof(UISprite), typeof(CFX_Demo_RandomDir));
		}

		/// <summary>A burst effect: a sprite turned to a random direction, drifting away.</summary>
		static GameObject Effect(string name, string sprite)
		{
			GameObject go = Prefab(name, typeof(UISprite), typeof(CFX_Demo_RandomDir), typeof(CFX_Demo_RandomDirectionTranslate));
			Get<UISprite>(go).spriteName = sprite;
			CFX_Demo_RandomDir dir = Get<CFX_Demo_RandomDir>(go);
			dir.max = new Vector3(0, 0, 360);
			// Every Effect prefab, splash, star, white square and trapped bang alike, shares this
			// 0.2 speed, so one change here moves them all.
			Get<CFX_Demo_RandomDirectionTranslate>(go).speed = 0.2f;
			return go;
		}

		/// <summary>
		/// Builds the parentless cube with its background and line sprites, hangs every per-cube
		/// effect template on its GameCube, and only then passes the finished cube to Prefab, so
		/// the template already holds all its children and settings.
		/// </summary>
		GameObject CubePrefab()
		{
			GameObject cube = Obj("Cube", null, typeof(UIImageButton));
			Sprite("Background", cube.transform, "Fruit1Off");
			UISprite line = Sprite("CubeLine", cube.transform, "CubeLine");
			line.transform.localScale = new Vector3(90, 20, 1);
			GameCube gc = (GameCube)cube.AddComponent(typeof(GameCube));
			gc.DestroyEffectRed = Effect("DestroyEffectRed", "splashRed");
			gc.DestroyEffectBlue = Effect("DestroyEffectBlue", "splashBlue");
			gc.DestroyEffectYellow = Effect("DestroyEffectYellow", "splashYellow");
			gc.DestroyEffectGreen = Effect("DestroyEffectGreen", "splashGreen");
			gc.DestroyEffectOri = Effect("DestroyEffectOri", "splashOri");
			gc.DestroyEffectPurple = Effect("DestroyEffectPurple", "splashPurple");
			gc.DestroyingEffectPrefab = Prefab("DestroyingEffect", typeof(UISprite));
			// The score label floats up from the cleared fruit.
			gc.FruitScorePrefab = Prefab("FruitScore", typeof(UILabel), typeof(CFX_Demo_RandomDirectionTranslate));
			CFX_Demo_RandomDirectionTranslate drift = Get<CFX_Demo_RandomDirectionTranslate>(gc.FruitScorePrefab);
			drift.axis = Vector3.zero;
			drift.baseDir = Vector3.up;
			drift.speed = 0.2f;
			// GatherBullet is built and given its child sprite before Prefab is called, the same
			// order used for the cube and the friend rows.
			GameObject bullet = Obj("GatherBullet", null, typeof(GatherBullet));
			Sprite("s", bullet.transform);
			gc.GatherBulletPrefab = Prefab(bullet);
			gc.TrappedPrefab = Prefab("Trapped", typeof(UIFilledSprite));
			gc.FruitChainPrefab = Prefab("FruitChain", typeof(UISprite));
			gc.TrappedEffectPrefab = Effect("TrappedEffect", "trappedBang");
			return Prefab(cube);
		}

		/// <summary>
		/// Builds the game screen into view: the panels go under a new GameView object, whose panel
		/// fields are read back from them with Get, while the score, stage, target and clock labels
		/// and the top banner sit directly under view, beside GameView.
		/// </summary>
		void BuildGame(Transform view)
		{
			GameObject gv = Obj("GameView", view);
			Obj("TimesUp-Panel", gv.transform, typeof(UIPanel));
			Obj("Pause-Panel", gv.transform, typeof(UIPanel));
			GameObject next = Obj("NextStage-Panel", gv.transform, typeof(UIPanel), typeof(NextStageClick));
			Label("NextStage-Label", next.transform);
			// Scale zero keeps the next stage panel invisible until something scales it up; its
			// NextStageClick is on the same object.
			next.transform.localScale = Vector3.zero;
			GameObject complete = Obj("CompleteLevel-Panel", gv.transform, typeof(UIPanel));
			GameObject over = Obj("GameOver-Panel", gv.transform, typeof(UIPanel));
			GameView game = (GameView)gv.AddComponent(typeof(GameView));
			game._nextStagePanel = Get<UIPanel>(next);
			game._completeLevelPanel = Get<UIPanel>(complete);
			game._gameoverPanel = Get<UIPanel>(over);
			game._newScorePanel = Get<UIPanel>(Obj("NewScore-Panel", gv.transform, typeof(UIPanel)));
			Obj("GameScore-Label", view, typeof(UILabel), typeof(NumberLabel));
			Obj("Stage-Label", view, typeof(UILabel), typeof(GameViewStageLabel));
			Obj("Target-Label", view, typeof(UILabel), typeof(GameViewTargetScoreLabel));
			Obj("Clock-Label", view, typeof(UILabel), typeof(GameClock));
			BuildTopBanner(view);
		}

		/// <summary>
		/// Places the banner 250 units above view's origin and gives each goal kind its own child
		/// object holding its label, all stored on GameTopBannerView.
		/// </summary>
		void BuildTopBanner(Transform view)
		{
			GameObject go = Obj("TopBanner", view);
			go.transform.localPosition = new Vector3(0, 250, 0);
			Transform t = go.transform;
			GameTopBannerView b = (GameTopBannerView)go.AddComponent(typeof(GameTopBannerView));
			b.targetMovesObj = Obj("Moves", t);
			b._movesLabel = Label("Moves-Label", b.targetMovesObj.transform);
			b.starsObj = Obj("Stars", t);
			b._star1 = Filled("Star1", b.starsObj.transform, "star");
			b._star2 = Filled("Star2", b.starsObj.transform, "star");
			b._star3 = Filled("Star3", b.starsObj.transform, "star");
			b._scoreFill = Filled("ScoreFill", t, "scoreBar");
			b._scoreSLider = Filled("ScoreSlider", t, "scoreSlider");
			// Only the slider is resized, to 400 by 20; the star and fill sprites keep the scale
			// Filled gives them.
			b._scoreSLider.transform.localScale = new Vector3(400, 20, 1);
			b.targetScoreObj = Obj("TargetScore", t);
			b._stageScoreLabel = Label("TargetScore-Label", b.targetScoreObj.transform);
			b.targetMudObj = Obj("TargetMud", t);
			b._mudLabel = Label("Mud-Label", b.targetMudObj.transform);
			b.targetGatherObj = Obj("TargetGather", t);
			Transform g = b.targetGatherObj.transform;
			// The three gather slots are parallel fields, slot n using _gatherFruitn,
			// _gatherNumLabeln and _gatherOKn; the fruit sprites get no sprite name here, while
			// each OK mark uses ok.
			b._gatherFruit1 = Sprite("GatherFruit1", g); b._gatherFruit2 = Sprite("GatherFruit2", g); b._gatherFruit3 = Sprite("GatherFruit3", g);
			b._gatherNumLabel1 = Label("GatherNum1-Label", g); b._gatherNumLabel2 = Label("GatherNum2-Label", g); b._gatherNumLabel3 = Label("GatherNum3-Label", g);
			b._gatherOK1 = Sprite("GatherOK1", g, "ok"); b._gatherOK2 = Sprite("GatherOK2", g, "ok"); b._gatherOK3 = Sprite("GatherOK3", g, "ok");
			b.targetDiamondObj = Obj("TargetDiamond", t);
			b._diamondLabel = Label("Diamond-Label", b.targetDiamondObj.transform);
			b._diamondSprite = Sprite("Diamond", b.targetDiamondObj.transform, "CubeDiamond");
			b.targetMushroomObj = Obj("TargetMushroom", t);
			b._mushroomLabel = Label("Mushroom-Label", b.targetMushroomObj.transform);
			b.targetRescueObj = Obj("TargetRescue", t);
			b._rescueLabel = Label("Rescue-Label", b.targetRescueObj.transform);
			b._rescueFillSprite = Filled("RescueFill", b.targetRescueObj.transform, "rescueBar");
		}
	}
}
