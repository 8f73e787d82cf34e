/*
 * Moves a collected piece toward a target transform over 50 frames, shrinking it as it goes. On
 * the 50th frame it plays a sound, destroys itself and reports its cubeType to StageManager.
 */
using UnityEngine;

public class GatherBullet : MonoBehaviour {

	
	private const float speed = 30.0f;
	private const int FLY_FRAMES = 50;

	public Transform targetTransform;
	public int cubeType = 0;
	
	private int _frames = 0;
	private float _targetX;
	private float _targetY;
	private float _speedFactor;
	
	// Use this for initialization
	void Start () {
		_frames = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
		_frames++;
		if (_frames < FLY_FRAMES) {
			// Each frame closes a growing share of the remaining distance: 0.4% on frame 1, 0.8%
			// on frame 2, and so on.
			_speedFactor += 0.004f;

			float xSpeed = (targetTransform.position.x - transform.position.x) * _speedFactor;
			float ySpeed = (targetTransform.position.y - transform.position.y) * _speedFactor;
			
			transform.position = new Vector3(transform.position.x + xSpeed, transform.position.y + ySpeed, transform.position.z);
			
			// Scale falls from 1.188 on frame 1 to 0.612 on frame 49. For example, frame 1 gives
			// 49*0.6/50 + 0.6.
			transform.localScale = new Vector3((FLY_FRAMES - _frames) * 0.6f / FLY_FRAMES + 0.6f, 
											   (FLY_FRAMES - _frames) * 0.6f / FLY_FRAMES + 0.6f, 
											   (FLY_FRAMES - _frames) * 0.6f / FLY_FRAMES + 0.6f);
		} else {	
			MusicManager.GetInstance().PlaySE(13, 100, 3);
			Object.Destroy(this.gameObject);
			StageManager.GetInstance().AddGatherType(cubeType);
		}		
	}
}
