/*
 * Shows the saved star count for the current stage as three star sprites; GetInstance returns null
 * until Start has run.
 */
using UnityEngine;

public class StageDescPanel : MonoBehaviour {

    private static StageDescPanel _instance;

    public UISprite _star1;
    public UISprite _star2;
    public UISprite _star3;

	// Use this for initialization
	void Start () {
        _instance = this;

        Debug.Log("StageDescPanel   Start   enter !!!!!!!!!!!!!!!!!!!!!!!!!!");
	}

	// Update is called once per frame
	void Update () {
	
	}

    public static StageDescPanel GetInstance()
    {
        return _instance;
    }

    //此为显示功能，不是在显示的过程中逐一加载，而是一次性全部加载
    public void PanelPreload()
    {
        // Each slot is lit when the count reaches its position: for 2 stars the first two sprites
        // read "star" and the third "starOff", and a count of 0 leaves all three off.
        int stageStars = StageManager.StageStars(UserManager.GetInstance().Stage);

        if ( stageStars >= 1 ){

            _star1.spriteName = "star";

        }else{

            _star1.spriteName = "starOff";
        }
        
        if( stageStars >= 2 ){

            _star2.spriteName = "star";
         
        }else{
            _star2.spriteName = "starOff";
        }
        
        if( stageStars >= 3 ){
          
            _star3.spriteName = "star";
        
        }else{

            _star3.spriteName = "starOff";
        }
        
        
    }
}
