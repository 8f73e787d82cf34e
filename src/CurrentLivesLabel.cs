using UnityEngine;

public class CurrentLivesLabel : MonoBehaviour {
	
	public bool magicFlag = false;
	private UILabel _label;
	
	// Use this for initialization
	void Start () {
		_label = GetComponent(typeof(UILabel)) as UILabel;
	}
	
	// Update is called once per frame
	void Update () {
		// With the flag set, this label shows the cap as "xN" rather than the current count.
		if (magicFlag) {
			_label.text = "x" + LifeManager.GetInstance().MaxLives.ToString();
		} else {
			_label.text = LifeManager.GetInstance().CurrentLives.ToString();
		}
	}
	
}
