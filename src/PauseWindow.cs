/*
 * Holds at most one pause window created from pauseWindowPrefab; GetInstance returns null until
 * Start has run.
 */
using UnityEngine;

public class PauseWindow : MonoBehaviour {

    public GameObject pauseWindowPrefab;

    private GameObject _currentWindow;

    private static PauseWindow _instance;

	// Use this for initialization
	void Start () {
        _instance = this;
	}

    public static PauseWindow GetInstance()
    {
        return _instance;
    }

    public void Show()
    {
        // Destroys any window already showing before creating a new one, so repeated Show calls
        // never leave two copies held here.
        if( _currentWindow != null )
        {
            Destroy( _currentWindow );
            _currentWindow = null;
        }

        _currentWindow = Instantiate( pauseWindowPrefab ) as GameObject;
    }

    public void Hide()
    {
        if( _currentWindow != null )
        {
            Destroy( _currentWindow );
            _currentWindow = null;
        }
    }
	
}
