using UnityEngine;

/// <summary>
/// Shown only from stage 64 on. It is hidden by a zero scale, not by deactivating the object.
/// </summary>
public class CongratulationsLabel : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(UserManager.GetInstance().Stage >= 64){
			transform.localScale = new Vector3(64.0f, 64.0f, 1.0f);
		}else{
			transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		}
	}
}
