/*
 * Stores one-time reward flags in PlayerPrefs as 1 or 0 and exposes them as booleans; GetInstance
 * returns null until Start has run.
 */
using UnityEngine;

public class UserRewardManager : MonoBehaviour {

    private const string FACEBOOK_LOGIN_REWARD_RECORD = "FacebookLoginRewardRecord";
    private const string REVIEW_REWARD_RECORD = "ReviewRewardRecord";
    private const string APP_VERTION_RECORD = "AppVersionRecord";

    private static UserRewardManager _instance;

	// Use this for initialization
	void Start () {

        // Written on every Start, replacing any value stored under this key before.
        PlayerPrefs.SetString( APP_VERTION_RECORD, "1.0.0" );
        PlayerPrefs.Save();

        _instance = this;

	}

    public static UserRewardManager GetInstance()
    {
        return _instance;
    }

    public bool ReviewRewarded
    {
        get
        {
            // A missing key reads as 0, so the flag is false until a setter has stored true.
            int reviewReward = PlayerPrefs.GetInt( REVIEW_REWARD_RECORD, 0 );
            return ( reviewReward == 1 );
        }

        set
        {
            // Saves right after setting, so the flag is written to disk straight away instead of
            // waiting for a later PlayerPrefs save.
            PlayerPrefs.SetInt( REVIEW_REWARD_RECORD, value?1:0 );
            PlayerPrefs.Save();
        }
    }

    public bool FacebookLoginRewarded
    {
        get
        {
            int loginReward = PlayerPrefs.GetInt( FACEBOOK_LOGIN_REWARD_RECORD, 0 );
            return (loginReward == 1);
        }

        set
        {
            PlayerPrefs.SetInt( FACEBOOK_LOGIN_REWARD_RECORD, value?1:0 );
            PlayerPrefs.Save();
        }
    }
	
}
