using UnityEngine;

/// <summary>
/// Shows the seconds left in a timed game in the UILabel on the same object.
/// </summary>
public class GameClock : MonoBehaviour {
	private static GameClock _instance;

	private UILabel _label;

	void Start () {
		_instance = this;

		_label = GetComponent(typeof(UILabel)) as UILabel;
	}

	static public GameClock GetInstance(){
		return _instance;
	}

	/// <summary>
	/// elapsedMs is the time played so far and timeLimit the seconds allowed; the label never
	/// goes below 0.
	/// </summary>
	public void UpdateTime(double elapsedMs, int timeLimit){
		int secondsLeft = timeLimit - (int)(elapsedMs / 1000);
		if (secondsLeft < 0) {
			secondsLeft = 0;
		}
		_label.text = secondsLeft.ToString();
	}
}
