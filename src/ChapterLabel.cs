using UnityEngine;

/// <summary>
/// Writes the "Chapter N Complete!" text every frame.
/// </summary>
public class ChapterLabel : MonoBehaviour {
	UILabel _label;

	// Use this for initialization
	void Start () {
		_label = (GetComponent(typeof(UILabel)) as UILabel);
	}
	
	// Update is called once per frame
	void Update () {

		// Uses the same formula as ChapterIcon, so stage 22 gives (22+2)/8 = 3.
		int chapter = (UserManager.GetInstance().Stage+2)/8;

		_label.text = "Chapter " + chapter + "\nComplete!";
	}
}
