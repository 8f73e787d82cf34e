/*
 * Controls a scrolling stage map. Start collects the Stage1 to StageN children, the player object
 * and twenty cloud sprites. It then scrolls to the stage after the highest one cleared. GoStage
 * moves the panel and its clip range by the same offset in opposite directions. UpdateCloudMusk
 * hides the clouds four at a time as more stages are cleared.
 */
using UnityEngine;

public class MapPanel : MonoBehaviour {
	public int stageNum = 100;		
	static MapPanel _instance;
	public static int STAGE_NUM = 100;

	GameObject playerObj;

	GameObject[] stages;
	UIPanel _dragPannel;

	GameObject mapMuskObj;
	UISprite[] muskClouds;

	private const float yOffMax = -9710.0f;
	// Use this for initialization
	void Start () {
		// Every child from "Stage1" to "Stage{stageNum}" must exist, or FindChild returns null and
		// the .gameObject access throws.
		stages = new GameObject[stageNum];
		_instance = this;
		for(int i=0; i<stageNum; i++){
			stages[i] = transform.FindChild("Stage"+(i+1)).gameObject;
		}
		_dragPannel = (GetComponent(typeof(UIPanel)) as UIPanel);

		playerObj = transform.FindChild("Player-Obj").gameObject;

		mapMuskObj = transform.FindChild("map-Musk").gameObject;
		// Has 21 slots, so slot i matches "muskCloud"+i for 1 to 20. Slot 0 stays null.
		muskClouds = new UISprite[21];
		for(int i = 1; i<=20;i++){
			muskClouds[i] = (mapMuskObj.transform.FindChild("muskCloud"+i).GetComponent(typeof(UISprite)) as UISprite);
		}


		UpdateCloudMusk();
		GoStage(StageManager.HighestStage+1);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static MapPanel GetInstance(){
		return _instance;
	}

	public Vector3 GetStagePosition(int targetStage){
		if(targetStage < 1 || targetStage > stageNum){
			Debug.Log("MapPanel   GetStagePosition  000");
			return new Vector3(0.0f, 0.0f, 0.0f);
		}
		Debug.Log("MapPanel   GetStagePosition  enter");
		return stages[targetStage-1].transform.localPosition;
		
		
	}

	public void GoStage(int targetStage){

		// The value is capped at STAGE_NUM first, then checked against this panel's stageNum.
		if(targetStage > STAGE_NUM){
			targetStage = STAGE_NUM;
		}

		if(targetStage < 1 || targetStage > stageNum){
			return;
		}
		

		// The offset is clamped to the range yOffMax..0. For example, a stage at y = -500 gives
		// transform y 500 and clip y -500, and a stage at y = -12000 stops at -9710.
		float yoff = stages[targetStage-1].transform.localPosition.y;
		if(yoff >0.0f){
			yoff = 0.0f;
		}
		if(yoff < yOffMax){
			yoff = yOffMax;
		}

		transform.localPosition = new Vector3(transform.localPosition.x, -yoff, transform.localPosition.z);
		_dragPannel.clipRange = new Vector4(_dragPannel.clipRange.x, yoff, _dragPannel.clipRange.z, _dragPannel.clipRange.w);
		UpdateCloudMusk();
	}



	public void UpdateStageStatus(int stage){
		if(stage<1 || stage>stageNum)
			return;
		(stages[stage-1].GetComponent(typeof(StageClickScript)) as StageClickScript).UpdateStatus();
		UpdateCloudMusk();
	}




	public void UpdateCloudMusk(){
		// Each 20 cleared stages hides four more clouds; HighestStage 45 hides clouds 1 to 8.
		// Nothing here makes a cloud visible again.
		if(StageManager.HighestStage >= 20){
			muskClouds[1].alpha = 0.0f;
			muskClouds[2].alpha = 0.0f;
			muskClouds[3].alpha = 0.0f;
			muskClouds[4].alpha = 0.0f;
		}
		
		if(StageManager.HighestStage >= 40){
			muskClouds[5].alpha = 0.0f;
			muskClouds[6].alpha = 0.0f;
			muskClouds[7].alpha = 0.0f;
			muskClouds[8].alpha = 0.0f;
		}
		
		if(StageManager.HighestStage >= 60){
			muskClouds[9].alpha = 0.0f;
			muskClouds[10].alpha = 0.0f;
			muskClouds[11].alpha = 0.0f;
			muskClouds[12].alpha = 0.0f;
		}
		
		if(StageManager.HighestStage >= 80){
			muskClouds[13].alpha = 0.0f;
			muskClouds[14].alpha = 0.0f;
			muskClouds[15].alpha = 0.0f;
			muskClouds[16].alpha = 0.0f;
		}
		
		if(StageManager.HighestStage >= 100){
			muskClouds[17].alpha = 0.0f;
			muskClouds[18].alpha = 0.0f;
			muskClouds[19].alpha = 0.0f;
			muskClouds[20].alpha = 0.0f;
		}
	}
}
