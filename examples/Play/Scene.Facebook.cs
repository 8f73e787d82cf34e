// The start's scene, Facebook part: the friends panel at the bottom of the screen with its login,
// loading, leaderboard and invite parts, and its row prefabs.
using System;
using UnityEngine;

namespace Play
{
	public partial class Scene
	{
		/// <summary>
		/// Needs UIRoot set before it runs, since the panel is parented to it, and leaves the panel
		/// in the Facebook field. Every child object is created first and held in a local, then the
		/// whole set is handed to the FacebookLeaderboardPannel component in one block, so each of
		/// its fields points at a part of this same panel.
		/// </summary>
		void BuildFacebook()
		{
			Facebook = Obj("FacebookPanel", UIRoot.transform);
			Transform t = Facebook.transform;
			GameObject login = Obj("Login", t);
			GameObject button = Obj("FacebookLoginButton", login.transform);
			Sprite("Sprite (facebookLoginButton)", button.transform, "facebookLoginButton");
			Sprite("Sprite (facebookIcon)", button.transform, "facebookIcon");
			Sprite("Sprite (Fruit3)", button.transform, "Fruit3");
			button.AddComponent(typeof(FacebookLoginButton));
			GameObject loading = Obj("Loading", t);
			UILabel loadingText = Label("Loading-Label", loading.transform);
			GameObject stages = Obj("HighestStageBoard", t);
			UIGrid stageGrid = Add<UIGrid>("grid", stages.transform);
			UIDraggablePanel stageDrag = stages.AddComponent(typeof(UIDraggablePanel)) as UIDraggablePanel;
			GameObject scores = Obj("StageScoreBoard", t);
			UIGrid scoreGrid = Add<UIGrid>("grid", scores.transform);
			UIDraggablePanel scoreDrag = scores.AddComponent(typeof(UIDraggablePanel)) as UIDraggablePanel;
			GameObject invite = Obj("Invite", t);
			// The two component types named here are the ones Get reads back from this object for
			// inviteRewardButton and inviteRewardButtonScript below.
			GameObject inviteButton = Obj("InviteButton", invite.transform, typeof(UISprite), typeof(InviteRewardButton));
			UILabel inviteLabel = Label("Invite-Label", inviteButton.transform, "Invite");

			FacebookLeaderboardPannel p = (FacebookLeaderboardPannel)Facebook.AddComponent(typeof(FacebookLeaderboardPannel));
			p.facebookLoginObj = login;
			p.facebookLoadingObj = loading;
			p.loadingText = loadingText;
			p.facebookStageLeaderboardObj = stages;
			p.facebookStageLeaderboardUIGrid = stageGrid;
			p.fStageDraggablePanel = stageDrag;
			p.facebookStageScoreLeaderboardObj = scores;
			p.facebookStageScoreUIGrid = scoreGrid;
			p.fStageScoreDraggablePanel = scoreDrag;
			p.inviteRewardObj = invite;
			p.inviteRewardButtonLabel = inviteLabel;
			p.inviteRewardButton = Get<UISprite>(inviteButton);
			p.inviteRewardButtonScript = Get<InviteRewardButton>(inviteButton);
			p.friendScorePrefab = FriendRow("FriendScoreRow", false);
			p.friendNoScorePrefab = FriendRow("FriendNoScoreRow", true);
		}

		/// <summary>
		/// Builds one parentless friend row and returns what Prefab gives back for it. The noScore
		/// flag picks the layout and is also stored on the row's FriendScoreItemScript, so script
		/// and layout agree: FriendNoScoreRow gets true, FriendScoreRow false.
		/// </summary>
		static GameObject FriendRow(string name, bool noScore)
		{
			GameObject row = Obj(name, null, typeof(UIDragPanelContents));
			GameObject icon = Obj("iconObj", row.transform);
			Add<UITexture>("friendIcon", icon.transform);
			if (noScore)
			{
				// The name label goes under iconObj in this layout but directly under the row in
				// the scored one.
				Label("friendName-Label", icon.transform);
				Sprite("inviteButton", row.transform, "inviteButton");
			}
			else
			{
				Label("Rank-Label", icon.transform);
				Label("friendName-Label", row.transform);
				Label("friendScore-Label", row.transform);
			}
			((FriendScoreItemScript)row.AddComponent(typeof(FriendScoreItemScript))).noScore = noScore;
			return Prefab(row);
		}
	}
}
