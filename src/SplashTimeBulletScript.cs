using UnityEngine;

/// <summary>
/// A splash-time bullet: it flies from where it was placed to a fruit on the board, then makes
/// GameEngine splash there and goes.
/// </summary>
public class SplashTimeBulletScript : MonoBehaviour {
	// Frames the flight takes.
	private const int FLY_FRAMES = 30;

	private int _xCo;
	private int _yCo;
	private int _frameIndex;
	private bool _flying = false;
	private Vector3 _fromPosition;
	private Vector3 _toPosition;

	/// <summary>
	/// Called right after the bullet is placed; the flight starts from that world position.
	/// </summary>
	public void SetTarget(int xCo, int yCo){
		_xCo = xCo;
		_yCo = yCo;
		_frameIndex = 0;
		_fromPosition = transform.position;
		_toPosition = GameEngine.GetInstance().GetCubeWorldPosition(xCo, yCo);
		_flying = true;
	}

	void Update () {
		if (!_flying) return;

		_frameIndex++;
		transform.position = Vector3.Lerp(_fromPosition, _toPosition, (float)_frameIndex / FLY_FRAMES);
		if (_frameIndex < FLY_FRAMES) return;

		_flying = false;
		GameEngine.GetInstance().NotifySplashAt(_xCo, _yCo);
		Destroy(gameObject);
	}
}
