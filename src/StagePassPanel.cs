/*
 * Fills in the stage-clear panel and animates its stars one after another. PanelPreload resets the
 * three stars to off, saves the score and fills the labels. PanelLoaded shows the new-record mark,
 * saves the earned stars and spawns the effect for the first star. StageStarScaleFinish then
 * lights the star at starIndex and spawns the next effect while more stars were earned. The calls
 * must run in that order, since newRecord and starIndex are set by the earlier ones.
 */
using UnityEngine;

public class StagePassPanel : MonoBehaviour
{

    private static StagePassPanel _instance;

    public UISprite _star1;
    public UISprite _star2;
    public UISprite _star3;

    public UILabel _stageScoreLabel;
    public UILabel _highScoreLabel;

    public UISprite _newRecordSprite;

    /// <summary>
    /// Which star the next StageStarScaleFinish call lights; set to 1 in PanelLoaded and advanced
    /// only when another effect is spawned.
    /// </summary>
    private int starIndex;
    /// <summary>
    /// Computed in PanelPreload before the score is saved and read later in PanelLoaded.
    /// </summary>
    private bool newRecord;

    // Use this for initialization
    void Start()
    {
        _instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PanelPreload()
    {
        _star1.spriteName = "starOff";
        _star2.spriteName = "starOff";
        _star3.spriteName = "starOff";

        // The score must be saved before the best is read back, so the best label already includes
        // this run. Only a score above the old best is a new record.
        newRecord = GameView.GetInstance().Score > StageManager.StageScore(UserManager.GetInstance().Stage);
        StageManager.SetStageScore(UserManager.GetInstance().Stage, GameView.GetInstance().Score);
        _highScoreLabel.text = StageManager.StageScore(UserManager.GetInstance().Stage).ToString();
        _newRecordSprite.alpha = 0.0f;
        _stageScoreLabel.text = GameView.GetInstance().Score.ToString();
    }

    //panel is loaded, just start to fly in the stars one by one
    public void PanelLoaded()
    {
        //新纪录
        if ( newRecord )
        {
            _newRecordSprite.alpha = 1.0f;
        }

        // The stars are saved and the map refreshed before the zero-star check, so they are stored
        // even when no animation follows.
        StageManager.SetStageStars(UserManager.GetInstance().Stage, GameTopBannerView.GetInstance().GetStageStars());
        MapPanel.GetInstance().UpdateStageStatus(UserManager.GetInstance().Stage);
        starIndex = 1;
        // With 0 earned stars no effect is spawned, so all three sprites stay "starOff".
        if ( GameTopBannerView.GetInstance().GetStageStars() < 1 )
        {
            return;
        }

        GameObject star = Instantiate(GameEngine.GetInstance().starScaleInPrefab) as GameObject;
        star.transform.parent = _star1.transform.parent;
        // Assigning the parent keeps the world scale, so the local scale is reset to 1 afterwards;
        // the z offset of -0.1 places the effect just in front of the slot sprite.
        star.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        StarScaleInEffect starEffect = star.GetComponent( typeof( StarScaleInEffect ) ) as StarScaleInEffect;
        starEffect.TargetScale = _star1.transform.localScale;
        star.transform.localPosition = new Vector3(_star1.transform.localPosition.x, _star1.transform.localPosition.y, _star1.transform.localPosition.z-0.1f);
    }

    public void StageStarScaleFinish()
    {
        // Trace for 2 earned stars: call 1 lights star1, spawns the second effect and moves
        // starIndex to 2; call 2 lights star2 and returns before any third effect, leaving
        // starIndex at 2.
        switch (starIndex)
        {
            case 1:
                {
                    _star1.spriteName = "star";

                    if (GameTopBannerView.GetInstance().GetStageStars() < 2)
                    {
                        return;
                    }

                    GameObject star = Instantiate(GameEngine.GetInstance().starScaleInPrefab) as GameObject;
                    star.transform.parent = _star2.transform.parent;
                    star.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    StarScaleInEffect starEffect = star.GetComponent( typeof( StarScaleInEffect ) ) as StarScaleInEffect;
                    starEffect.TargetScale = _star2.transform.localScale;
                    star.transform.localPosition = new Vector3(_star2.transform.localPosition.x, _star2.transform.localPosition.y, _star2.transform.localPosition.z-0.1f);
                    starIndex++;
                }
                break;
            case 2:
                {
                    _star2.spriteName = "star";

                    if (GameTopBannerView.GetInstance().GetStageStars() < 3)
                    {
                        return;
                    }

                    GameObject star = Instantiate(GameEngine.GetInstance().starScaleInPrefab) as GameObject;
                    star.transform.parent = _star3.transform.parent;
                    star.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    StarScaleInEffect starEffect = star.GetComponent( typeof( StarScaleInEffect ) ) as StarScaleInEffect;
                    starEffect.TargetScale = _star3.transform.localScale;
                    star.transform.localPosition = new Vector3(_star3.transform.localPosition.x, _star3.transform.localPosition.y, _star3.transform.localPosition.z-0.1f);
                    starIndex++;
                }
                break;
            case 3:
                {
                    _star3.spriteName = "star";
                }
                // Case 3 does not advance starIndex, so any further call lights star3 again.
                break;
        }
    }

    public static StagePassPanel GetInstance()
    {
        return _instance;
    }
}
