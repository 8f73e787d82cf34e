/*
 * Keeps the local player's marker on the stage map, along with the name and profile picture shown
 * on it. The name and picture survive restarts in PlayerPrefs: Start reads them back, and
 * SetPlayerName and SetPlayerTexture write them. The first Update places the marker beside the
 * highest reached stage, and GotoStage later tweens it forward with iTween. Other scripts reach
 * the component through the static instance set in Start, so GetInstance returns null until that
 * Start has run.
 */
using UnityEngine;

public class FacebookPlayer : MonoBehaviour {
    public const int X_OFFSET_AMT = 100;
    private const string PLAYER_NAME_RECORD = "PlayerNameRecord";
    private const string PLAYER_PROFILE_RECORD = "PlayerProfileRecord";
    /// <summary>
    /// Frame cap for the per-frame approach in Update: after this many frames the marker snaps to
    /// targetPos.
    /// </summary>
    private const float MOVE_FRAMES = 60;
    /// <summary>
    /// Fraction of the remaining distance covered each frame; at 0.2, about 89% of the gap is
    /// closed after 10 frames.
    /// </summary>
    private const float speedFactor = 0.2f;
    public static FacebookPlayer _instance;
    public GameObject _playerObj;
    public UILabel _playerName;
    public UITexture _playerIcon;
    public Material _playerM;
    public Material _playerMDefault;
    private string _name;
    private Texture2D _texture;
    private float tweenTime = 2;
    
    private Vector3 targetPos;
    private bool _moving = false;
    private int moveIndex = 0;
    private bool inited = false;

    // Use this for initialization
    void Start () {
        _instance = this;
        _name = PlayerPrefs.GetString(PLAYER_NAME_RECORD, "You");
        _playerName.text = _name;
        ReadTexture();
    }
    
    // Update is called once per frame
    void Update () {
        if (!inited)
        {
            inited = true;
            // Runs once, on the first frame; the marker sits X_OFFSET_AMT units left of the stage
            // at z -1.
            Vector3 vec = MapPanel.GetInstance().GetStagePosition(StageManager.HighestStage);
            this._playerObj.transform.localPosition = new Vector3(vec.x - FacebookPlayer.X_OFFSET_AMT, vec.y, -1f);
        }
        
        if (_moving)
        {
            Debug.Log("FacebookPlayer moving");
            moveIndex ++;
            if ( moveIndex > MOVE_FRAMES ) {
                _moving = false;
                this._playerObj.transform.localPosition = targetPos;
            } else {
                // Easing step: from 100 units away the marker moves 20, then 16, then 12.8,
                // cutting the gap by a fifth each frame.
                Vector3 p = targetPos - this._playerObj.transform.localPosition;
                p *= speedFactor;
                this._playerObj.transform.localPosition = this._playerObj.transform.localPosition + p;
            }
        }
    }

    public static FacebookPlayer GetInstance()
    {
        return _instance;
    }

    public void GotoStage(int targetStage){
        Debug.Log("FacebookPlayer  GotoStage  enter  targetStage="+targetStage);
        // Only forward moves are animated: with HighestStage 5, a target of 5 or less returns and
        // 6 goes ahead. Targets beyond STAGE_NUM skip this check and are clamped to the last stage
        // below.
        if (targetStage < (StageManager.HighestStage+1) && targetStage<=MapPanel.STAGE_NUM)
        {
            Debug.Log("FacebookPlayer  GotoStage  not highest stage  highestStage="+StageManager.HighestStage);
            return;
        }
        if (targetStage > MapPanel.STAGE_NUM)
        {
            targetStage = MapPanel.STAGE_NUM;
        }
        Vector3 vec = MapPanel.GetInstance().GetStagePosition(targetStage);
        // The tween runs in local space with a spring ease over tweenTime seconds, then calls
        // GotoStageTweenComplete on this GameObject.
        iTween.MoveTo(_playerObj, iTween.Hash("position", new Vector3(vec.x - FacebookPlayer.X_OFFSET_AMT, vec.y, -1f), 
            "time", tweenTime, "easetype", iTween.EaseType.spring, "islocal", true, 
            "onComplete", "GotoStageTweenComplete", "onCompleteTarget", gameObject));
    }

    private void MoveTo(Vector3 t) {
        Debug.Log("FacebookPlayer MoveTo  t="+t);
        _moving = true;
        targetPos = t;
        moveIndex = 0;
    }

    public string PlayerName
    {
        get
        {
            return _name;
        }
    }

    public void SetPlayerName(string name){
        // Saved right away so the name is back on the next launch.
        PlayerPrefs.SetString(PLAYER_NAME_RECORD, name);
        PlayerPrefs.Save();
        _name = name;
        _playerName.text = _name;
    }


    public void SetPlayerTexture(Texture2D tex){
        Debug.Log("SetPlayerTexture  enter");
        // A null texture leaves both the current icon and the saved picture untouched.
        if (tex==null)
        {
            return;
        }
        Debug.Log("SetPlayerTexture  tex width="+tex.width);
        Debug.Log("SetPlayerTexture  tex height="+tex.height);
        _texture = tex;
        this._playerIcon.material = this._playerM;
        this._playerIcon.material.mainTexture = tex;
        Debug.Log("SetPlayerTexture  leave");
        
        SaveTexture();
    }

    public bool HavePlayerTexture(){
        Debug.Log("HavePlayerTexture  enter");
        // Only checks that a stored string exists; it does not decode it.
        string pngImg = PlayerPrefs.GetString(PLAYER_PROFILE_RECORD, null);
        if (pngImg==null || pngImg.Equals(string.Empty))
        {
            return false;
        }
        return true;
    }

    private void SaveTexture(){
        Debug.Log("SaveTexture  enter");
        // PlayerPrefs stores only strings, ints and floats, so the picture is kept as Base64 PNG
        // text, with width and height in separate _w and _h keys.
        byte[] imgBytes = _texture.EncodeToPNG();
        string str = System.Convert.ToBase64String(imgBytes);
        Debug.Log("SaveTexture  texture length="+str.Length);
        PlayerPrefs.SetString(PLAYER_PROFILE_RECORD, str);
        PlayerPrefs.SetInt(PLAYER_PROFILE_RECORD+"_w", _texture.width);
        PlayerPrefs.SetInt(PLAYER_PROFILE_RECORD+"_h", _texture.height);
        PlayerPrefs.Save();
    }
    
    private Texture2D ReadTexture(){
        Debug.Log("ReadTexture  enter");
        string pngImg = PlayerPrefs.GetString(PLAYER_PROFILE_RECORD, null);
        if (pngImg==null || pngImg.Equals(string.Empty))
        {
            // No saved picture: show the default material and return null.
            this._playerIcon.material = this._playerMDefault;
            return null;
        }
        
        // Missing size keys read as 0.
        int w = PlayerPrefs.GetInt(PLAYER_PROFILE_RECORD+"_w");
        int h = PlayerPrefs.GetInt(PLAYER_PROFILE_RECORD+"_h");
        Debug.Log("ReadTexture  width="+w);
        Debug.Log("ReadTexture  height="+h);
        byte[] imgBytes = System.Convert.FromBase64String(pngImg);
        Texture2D tex = new Texture2D(w, h);
        tex.LoadImage(imgBytes);
        _texture = tex;
        this._playerIcon.material = this._playerM;
        this._playerIcon.material.mainTexture = tex;
        return tex;
    }
}
