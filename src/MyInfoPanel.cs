/*
 * Hides the nickname input and each of its direct children on Start. StartInputNickName shows
 * them, and FinishInputNickName hides them again.
 */
using UnityEngine;

public class MyInfoPanel : MonoBehaviour {
	static MyInfoPanel _instance;

	public UIInput nickNameInput;
	public UIImageButton nickNameButton;
	// Use this for initialization
	void Start () {
		_instance = this;

		SetNickNameInputHide(true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void SetNickNameInputHide(bool f){
		if(f){
			nickNameInput.gameObject.active = false;
			// Only direct children are switched; deeper objects follow their parent's state.
			for(int i=0; i<nickNameInput.transform.childCount; i++){
				nickNameInput.transform.GetChild(i).gameObject.active = false;
			}
		}else{
			nickNameInput.gameObject.active = true;
			for(int i=0; i<nickNameInput.transform.childCount; i++){
				nickNameInput.transform.GetChild(i).gameObject.active = true;
			}
		}
	}

	public static MyInfoPanel GetInstance(){
		return _instance;   
	}

	public void StartInputNickName(){
		SetNickNameInputHide(false);
	}

	public void FinishInputNickName(){
		SetNickNameInputHide(true);
	}
}
