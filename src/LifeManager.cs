/*
 * Tracks lives that refill one at a time every 60 minutes up to a maximum, and stores the count,
 * the maximum and the last refill time in PlayerPrefs. ReadRecords runs at start and on resume
 * from pause, and credits lives earned while the app was closed. Update then adds lives in real
 * time while below the maximum. UseLife, AddLife and ExpandMaxLivesTo change the count and save it
 * at once.
 */
using UnityEngine;
using System;
using System.Text;

public class LifeManager : MonoBehaviour {

	/// <summary>
	/// Also serves as the seconds-per-minute divisor in both GetTimeToNextLife methods.
	/// </summary>
	private const int LIFE_GROW_TIME_MINUTE = 60;
	private const string LAST_LIFE_TIME_RECORD = "LastLifeTimeRecord";
	private const string LIFE_COUNT_RECORD = "LifeCountRecord";
	private const string LIFE_MAX_COUNT_RECORD = "LifeMaxCountRecord";
	private static LifeManager _instance;
	
	// number of lives
	private int maxLivesCount;
	private int currentLives;
	/// <summary>
	/// Start of the current refill period. It is meaningful only while below the maximum, because
	/// the timer does not run when full.
	/// </summary>
	private DateTime lastLifeTime;
	private DateTime currentTime;
	
	// Use this for initialization
	void Start () {
		_instance = this;
		ReadRecords();
	}
	
	private void OnApplicationPause(bool pause) {
		if (pause) {
			
		} else {
			//When game come back from backgroudn
			ReadRecords();
		}
	}
	
	// Update is called once per frame
	void Update () {

		// While full there is no refill period, so the timer is skipped.
		if (currentLives >= maxLivesCount) return;

		currentTime = DateTime.Now;
		if (currentTime.Subtract(lastLifeTime).TotalMinutes >= LifeManager.LIFE_GROW_TIME_MINUTE) {
			currentLives ++;
			// The clock restarts at the current time, so time beyond the 60 minutes is not carried
			// into the next period.
			lastLifeTime = currentTime;
			
			PlayerPrefs.SetInt(LifeManager.LIFE_COUNT_RECORD, currentLives);
			PlayerPrefs.SetString(LifeManager.LAST_LIFE_TIME_RECORD, lastLifeTime.ToString());
			PlayerPrefs.Save();
		}

	}
	
	public static LifeManager GetInstance() {
		return _instance;
	}
	
	/// <summary>
	/// Same countdown as the string overload, returned as numbers. Both values are 0 when full.
	/// </summary>
	public void GetTimeToNextLife(out int m, out int s) {
		if (currentLives >= maxLivesCount) {
			m = s = 0;
			return;
		}
	
		currentTime = DateTime.Now;
		m = (int)(currentTime.Subtract(lastLifeTime).TotalMinutes);
		// Worked case: 12 min 30 s elapsed gives m=12 and s=30. The next line turns this into
		// 60-12-1 = 47, and s becomes 30, so 47:30 remains.
		s = (int)(currentTime.Subtract(lastLifeTime).TotalSeconds) % LifeManager.LIFE_GROW_TIME_MINUTE;
		m = LifeManager.LIFE_GROW_TIME_MINUTE - m - (s > 0 ? 1 : 0);
		// On a whole minute the seconds read 00, so 0 s shows as 60:00.
		s = (LifeManager.LIFE_GROW_TIME_MINUTE - s) % LifeManager.LIFE_GROW_TIME_MINUTE;
	}
	
	/// <summary>
	/// Returns the countdown as "mm:ss", or "Full" at or above the maximum.
	/// </summary>
	public String GetTimeToNextLife() {
		if (currentLives >= maxLivesCount) {
			return "Full";
		}
		
		currentTime = DateTime.Now;
		int m = (int)(currentTime.Subtract(lastLifeTime).TotalMinutes);
		int s = (int)(currentTime.Subtract(lastLifeTime).TotalSeconds) % LifeManager.LIFE_GROW_TIME_MINUTE;
		
		return (LifeManager.LIFE_GROW_TIME_MINUTE - m - (s > 0 ? 1 : 0)).ToString("00") + ":"  +  ((LifeManager.LIFE_GROW_TIME_MINUTE - s) % LifeManager.LIFE_GROW_TIME_MINUTE).ToString("00");
	}
	
	public bool LifeFull {
		get {
			return currentLives == maxLivesCount;
		}
	}
	
	public int CurrentLives {
		get {
			return currentLives;
		}
	}
	
	public int MaxLives {
		get {
			return maxLivesCount;
		}
	}
	
	/// <summary>
	/// Raises the maximum and grants the added slots as lives at once. For example, with max 5 and
	/// 3 lives, t=8 gives d=3, so 6 of 8; a full 5 of 5 becomes 8 of 8. Values of t at or below the
	/// current maximum are ignored.
	/// </summary>
	public void ExpandMaxLivesTo(int t) {
		if (t <= maxLivesCount) return;
		if (currentLives == maxLivesCount) {
			maxLivesCount = t;
			currentLives = maxLivesCount;
		} else {
			int d = t - maxLivesCount;
			maxLivesCount = t;
			currentLives += d;
		}
		
		PlayerPrefs.SetInt(LifeManager.LIFE_COUNT_RECORD, currentLives);
		PlayerPrefs.SetInt(LifeManager.LIFE_MAX_COUNT_RECORD, maxLivesCount);
		PlayerPrefs.Save();

		SetLifeFullLocalNotification();
	}
	
	private void SetLifeFullLocalNotification() {
	}
	
	public void AddLife() {
		if (currentLives >= maxLivesCount) return;
		
		Debug.Log("AddLife  enter  ========= ");
		currentLives ++;
		
		PlayerPrefs.SetInt(LifeManager.LIFE_COUNT_RECORD, currentLives);
		PlayerPrefs.Save();	
		
		SetLifeFullLocalNotification();
	}
	
	public void UseLife() {
		if (currentLives <= 0) return;
	
		// Leaving the full state starts the refill clock now. While full, Update never moves
		// lastLifeTime, so the stored value would otherwise be stale.
		if (currentLives == maxLivesCount) {
			currentLives --;
			SaveLastLifeTime();
		} else {
			currentLives --;
		}
		
		Debug.Log("UseLife  enter  ========= ");

		PlayerPrefs.SetInt(LifeManager.LIFE_COUNT_RECORD, currentLives);
		PlayerPrefs.Save();

		SetLifeFullLocalNotification();
	}
	
	private void SaveLastLifeTime() {
		lastLifeTime = DateTime.Now;
		PlayerPrefs.SetString(LifeManager.LAST_LIFE_TIME_RECORD, lastLifeTime.ToString());
		PlayerPrefs.Save();
	}

	public void ReadRecords() {
		
		Debug.Log("LifeManager   ReadRecords");
		
		// A stored maximum of 0 or less, including the missing-key default, means no saved state
		// exists, so default records are used.
		maxLivesCount = PlayerPrefs.GetInt(LifeManager.LIFE_MAX_COUNT_RECORD, 0);//是否第一次
		if (maxLivesCount <= 0) {
		
			Debug.Log("LifeManager   ReadRecords  use default");
		
			InitDefaultRecords();
			return;
		}
		
		currentLives = PlayerPrefs.GetInt(LifeManager.LIFE_COUNT_RECORD);
		
		Debug.Log("LifeManager   ReadRecords  currentLives=" + currentLives);
		
		// A stored count above the maximum is clamped. When below it, lives earned while away are
		// added, then clamped and saved.
		if (currentLives > maxLivesCount) {
			currentLives = maxLivesCount;
		} else if (currentLives < maxLivesCount){

			Debug.Log("LifeManager   ReadRecords  caculate life grow");
			currentLives += GetAndUpdateLifeGrowSinceLastGame();
			if (currentLives > maxLivesCount) currentLives = maxLivesCount;
			PlayerPrefs.SetInt(LifeManager.LIFE_COUNT_RECORD, currentLives);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Counts whole 60-minute periods since the stored refill time and moves that time forward by
	/// exactly those periods. For example, 150 minutes elapsed gives 2 lives and leaves 30 minutes
	/// counted toward the next one. With no stored time it returns 0 and leaves lastLifeTime
	/// unchanged.
	/// </summary>
	private int GetAndUpdateLifeGrowSinceLastGame() {
		
		Debug.Log("LifeManager   GetAndUpdateLifeGrowSinceLastGame  enter");
		
		string str = PlayerPrefs.GetString(LifeManager.LAST_LIFE_TIME_RECORD, string.Empty);
		if (str.Equals(string.Empty)) {
			return 0;
		}
		
		Debug.Log("LifeManager   GetAndUpdateLifeGrowSinceLastGame  last time=" + str);		
		
		lastLifeTime = DateTime.Parse(str);
		
		DateTime now = DateTime.Now;
	
		int m = (int)(now.Subtract(lastLifeTime).TotalMinutes);
		
		int grow = m / LifeManager.LIFE_GROW_TIME_MINUTE;
		if (grow > 0) {
			lastLifeTime = lastLifeTime.AddMinutes(grow * LifeManager.LIFE_GROW_TIME_MINUTE);
			PlayerPrefs.SetString(LifeManager.LAST_LIFE_TIME_RECORD, lastLifeTime.ToString());
			PlayerPrefs.Save();	
		}
		
		return grow;
	
	}
	
	/// <summary>
	/// First-run state is 5 of 5 lives, saved immediately so later reads find a positive maximum.
	/// </summary>
	private void InitDefaultRecords() {
	
		//defaults
		maxLivesCount = 5;
		currentLives = maxLivesCount;
		
		PlayerPrefs.SetInt(LifeManager.LIFE_MAX_COUNT_RECORD, maxLivesCount);
		PlayerPrefs.SetInt(LifeManager.LIFE_COUNT_RECORD, currentLives);
		PlayerPrefs.Save();
	}
	
	
}
