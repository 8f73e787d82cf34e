using UnityEngine;

/// <summary>
/// An attack shot made by AttackEffect: it flies from its start point to its target in its
/// parent's space, shows the hit effect there and goes.
/// </summary>
public class BuletScript : MonoBehaviour {
	// Frames the flight takes.
	private const int FLY_FRAMES = 30;

	private Vector3 _fromPosition;
	private Vector3 _toPosition;
	private int _toIndex;
	private bool _magic;
	private int _type;
	private int _frameIndex;
	private bool _flying = false;

	public void SetStartPosition(int fromX, int fromY, int toX, int toY, int toIndex){
		_fromPosition = new Vector3(fromX, fromY, transform.localPosition.z);
		_toPosition = new Vector3(toX, toY, transform.localPosition.z);
		_toIndex = toIndex;
		transform.localPosition = _fromPosition;
		_frameIndex = 0;
		_flying = true;
	}

	/// <summary>
	/// Nothing in the project takes the damage amount; the shot only carries which side fired
	/// (magic is the player's attack) and its type for the hit effect.
	/// </summary>
	public void SetAttackData(int damage, bool magic, int type){
		_magic = magic;
		_type = type;
	}

	void Update () {
		if (!_flying) return;

		_frameIndex++;
		transform.localPosition = Vector3.Lerp(_fromPosition, _toPosition, (float)_frameIndex / FLY_FRAMES);
		if (_frameIndex < FLY_FRAMES) return;

		_flying = false;
		if (_magic) {
			AttackEffect.GetInstance().InvokeAttackEffect(_toIndex, _type);
		}else{
			AttackEffect.GetInstance().InvokeBeAttackEffect(_toIndex, _type);
		}
		Destroy(gameObject);
	}
}
