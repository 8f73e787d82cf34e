using UnityEngine;

/// <summary>
/// A star of the stage-passed panel: it scales from its own scale to TargetScale over a few
/// frames, then tells StagePassPanel once that it has finished and goes.
/// </summary>
public class StarScaleInEffect : MonoBehaviour {
	// Frames the scaling takes.
	private const int SCALE_FRAMES = 20;

	private Vector3 _targetScale;
	private Vector3 _fromScale;
	private int _frameIndex;
	private bool _scaling = false;

	/// <summary>
	/// The scaling starts from the scale the star has when this is set.
	/// </summary>
	public Vector3 TargetScale {
		get { return _targetScale; }
		set {
			_targetScale = value;
			_fromScale = transform.localScale;
			_frameIndex = 0;
			_scaling = true;
		}
	}

	void Update () {
		if (!_scaling) return;

		_frameIndex++;
		transform.localScale = Vector3.Lerp(_fromScale, _targetScale, (float)_frameIndex / SCALE_FRAMES);
		if (_frameIndex < SCALE_FRAMES) return;

		_scaling = false;
		StagePassPanel.GetInstance().StageStarScaleFinish();
		// The slot is lit now: the flying star goes.
		Destroy(gameObject);
	}
}
