/*
 * Fits the UI camera and the GameEngine object to the screen at startup. Start caches the UIRoot,
 * the child Camera and the GameEngine object, then SetAndroidScreenParams matches the screen size
 * against fixed width and height pairs. Each match writes the UIRoot's manualHeight, the camera's
 * orthographicSize and the GameEngine scale and position, and any size not listed falls through to
 * SetAutoScreenParams. Other code reads the results through GetInstance, PixelDist and
 * UICameraSize, so all three depend on Start having run first.
 */
using UnityEngine;

public class MyUIRoot : MonoBehaviour {
	
	private UIRoot _uiRoot;
	private Camera _uiCamera;
	private UIPanel _fixViewPanel;
	
	private GameObject gameEngine;

	/// <summary>
	/// Set once in Start, from the manualHeight the UIRoot has before SetAndroidScreenParams
	/// replaces it, and never updated afterwards.
	/// </summary>
	private float pixelDist;
	public float PixelDist
	{
		get{return this.pixelDist;}
	}
	
	private static MyUIRoot _instance;
	
	/// <summary>
	/// Returns null until Start has run; if several MyUIRoot objects run Start, the last one wins.
	/// </summary>
	public static MyUIRoot GetInstance()
	{
		return _instance;
	}
	
    public void SetGameEnginePos(int row, int colum)
    {
    }

	// Use this for initialization
	void Start () {
		
		_instance = this;
		
		_uiRoot = GetComponent( typeof( UIRoot ) ) as UIRoot;
		
		_uiCamera =  ( transform.FindChild( "Camera") ).GetComponent( typeof( Camera ) ) as Camera;
		
		// Computed before SetAndroidScreenParams rewrites manualHeight, so it uses the inspector
		// value; with a manualHeight of 960 it is 2/960 ≈ 0.00208.
		pixelDist = 2.0f/_uiRoot.manualHeight;
		gameEngine = GameObject.Find("GameEngine").gameObject;
		
		SetAndroidScreenParams();

	}

	/// <summary>
	/// Each matched size sets manualHeight to its screen height and scales GameEngine by
	/// 2/manualHeight on all three axes; for 480×800 that is 2/800 = 0.0025.
	/// </summary>
	void SetAndroidScreenParams()
	{
		if ( (Screen.height == 800 && Screen.width == 480) ) //nexus s
		{
			_uiRoot.manualHeight = 800;
			_uiCamera.orthographicSize = 1.3333f;
			
			{
                gameEngine.transform.localScale = new Vector3(2.0f / _uiRoot.manualHeight, 2.0f / _uiRoot.manualHeight, 2.0f / _uiRoot.manualHeight);
                gameEngine.transform.localPosition = new Vector3(-640.0f / _uiRoot.manualHeight, -960.0f / _uiRoot.manualHeight, gameEngine.transform.localPosition.z);
			}


		}
		else if ( (Screen.height == 854 && Screen.width == 480) ) //HTC incredible
		{

			_uiRoot.manualHeight = 854;
			_uiCamera.orthographicSize = 1.3333f;
			
			{
                gameEngine.transform.localScale = new Vector3(2.0f / _uiRoot.manualHeight, 2.0f / _uiRoot.manualHeight, 2.0f / _uiRoot.manualHeight);
                gameEngine.transform.localPosition = new Vector3(-640.0f / _uiRoot.manualHeight, -960.0f / _uiRoot.manualHeight, gameEngine.transform.localPosition.z);

			}
			
		}
		else if ( (Screen.height == 1280 && Screen.width == 800) ) //Acer, Asus
		{
			
			
			_uiRoot.manualHeight = 1280;
			_uiCamera.orthographicSize = 0.8f;
			
			{
                gameEngine.transform.localScale = new Vector3(2.0f / _uiRoot.manualHeight, 2.0f / _uiRoot.manualHeight, 2.0f / _uiRoot.manualHeight);
                gameEngine.transform.localPosition = new Vector3(-640.0f / _uiRoot.manualHeight, -960.0f / _uiRoot.manualHeight, gameEngine.transform.localPosition.z);
			}
			
		}
		else if( (Screen.height == 1280 && Screen.width == 720 ) )//htc one x
		{
			
			_uiRoot.manualHeight = 1280;
			_uiCamera.orthographicSize = 0.88889f;
			
			{
				gameEngine.transform.localScale = new Vector3(2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight);
				gameEngine.transform.localPosition = new Vector3( -640.0f/_uiRoot.manualHeight, -960.0f/_uiRoot.manualHeight, gameEngine.transform.localPosition.z);
			}
			
		}
		else if( (Screen.height == 320 && Screen.width == 240 ) )
		{
			
			_uiRoot.manualHeight = 320;
			_uiCamera.orthographicSize = 3f;
			
			{
				gameEngine.transform.localScale = new Vector3(2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight);
				gameEngine.transform.localPosition = new Vector3( -640.0f/_uiRoot.manualHeight, -960.0f/_uiRoot.manualHeight, gameEngine.transform.localPosition.z);
			}
			
		}
		else if( (Screen.height == 480 && Screen.width == 320 ) )//HTC G2/Desire
		{
			
			_uiRoot.manualHeight = 480;
			_uiCamera.orthographicSize = 2f;
			
			{
				
				
				gameEngine.transform.localScale = new Vector3(2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight);
				gameEngine.transform.localPosition = new Vector3( -640.0f/_uiRoot.manualHeight, -960.0f/_uiRoot.manualHeight, gameEngine.transform.localPosition.z);
			}
			
		}
		else if( (Screen.height == 960 && Screen.width == 640 ) )//iPhone4
		{
			
			_uiRoot.manualHeight = 960;
			_uiCamera.orthographicSize = 1;
			
			{
				
				
				gameEngine.transform.localScale = new Vector3(2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight);
				gameEngine.transform.localPosition = new Vector3( -640.0f/_uiRoot.manualHeight, -960.0f/_uiRoot.manualHeight, gameEngine.transform.localPosition.z);
			}
			
		}
		else
		{
			SetAutoScreenParams();
		}
		
		
		// Runs after every branch, including the automatic one, and replaces the position set
		// inside it; for a manualHeight of 800 it gives (-0.7975, -1.05625) and keeps the current
		// z.
		gameEngine.transform.localPosition = new Vector3( -638f/_uiRoot.manualHeight, -845f/_uiRoot.manualHeight, gameEngine.transform.localPosition.z);

		
	}
	
	//自动设置矫正系数
	void SetAutoScreenParams()
	{
		_uiRoot.manualHeight = Screen.height;
		
		// Takes the larger of 640/width and 960/height; for a 1080×1920 screen that compares about
		// 0.593 with 0.5, so about 0.593 becomes the orthographic size.
		float orthographicSize1, orthographicSize2;
		orthographicSize1 = 640f/Screen.width;
		orthographicSize2 = 960f/Screen.height;
		
		if( orthographicSize1 > orthographicSize2 )
		{
			{
				_uiCamera.orthographicSize = orthographicSize1;
			}
		}
		else
		{
			{
				_uiCamera.orthographicSize = orthographicSize2;
			}
		}
		
		
		{
			gameEngine.transform.localScale = new Vector3(2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight, 2.0f/_uiRoot.manualHeight);
			gameEngine.transform.localPosition = new Vector3( -638f/_uiRoot.manualHeight, -845f/_uiRoot.manualHeight, gameEngine.transform.localPosition.z);
		}
		
	}
	
	//取得屏幕适配系数，实际大小会比参考分辨率大或小，需要调整对象移动大小
	public float UICameraSize()
	{
		// The value comes from whichever branch of SetAndroidScreenParams ran, so it has its
		// per-screen value only after Start.
		return _uiCamera.orthographicSize;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
