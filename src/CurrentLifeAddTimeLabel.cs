using UnityEngine;

public class CurrentLifeAddTimeLabel : MonoBehaviour {
	
	public bool magicFlag = false;
	private UILabel _label;

	// Use this for initialization
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	// Update is called once per frame
	void Update () {
		// With the flag set, a full life count shows "00:00" here instead of the "Full" text the
		// manager returns.
		if (magicFlag && LifeManager.GetInstance().LifeFull) {
			_label.text = "00:00";
		} else {
			_label.text = LifeManager.GetInstance().GetTimeToNextLife();
		}
		
	}
	
}
