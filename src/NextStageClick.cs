using UnityEngine;

/// <summary>
/// On GameView's next-stage panel: shows the number of the stage about to start, in the panel's
/// own UILabel or, when it has none, in its child "NextStage-Label".
/// </summary>
public class NextStageClick : MonoBehaviour {
	private UILabel _label;

	public void SetStage(int stage){
		// Looked up here rather than in Start, since GameView may call this before Start has run.
		if (_label == null) {
			_label = GetComponent(typeof(UILabel)) as UILabel;
		}
		if (_label == null) {
			_label = transform.FindChild("NextStage-Label").GetComponent(typeof(UILabel)) as UILabel;
		}
		_label.text = "Stage " + stage;
	}
}
