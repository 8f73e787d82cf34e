/*
 * Keeps the last seven element types entered in a queue and checks whether the newest entries form
 * one of the registered skill patterns. InitSkill must run once before any Add call, and Start
 * must have run before GetRepeatCount. AddTypeEx only reports whether a skill matches and ignores
 * calls that come under 100 ms apart, while AddType has no throttle and invokes every matching
 * skill. Each Skill checks its own pattern against the queue from newest to oldest.
 */
using UnityEngine;
using System.Collections;

public class SkillManager : MonoBehaviour {
    public GameObject skillEffectFirePrefab;
    public GameObject skillEffectWaterPrefab;
    public GameObject skillEffectWoodPrefab;
    public GameObject skillEffectStonePrefab;
    public GameObject skillEffectMetalPrefab;
    public GameObject skillEffectBlackPrefab;
    public GameObject skillEffectWhitePrefab;

	private const int QUEUE_SIZE = 7;
	private const int MIN_ADD_INTERVAL_MS = 100;
		
	private Queue _queue;
	private ArrayList _skills;
	private int[] _tempArray;
	private System.DateTime _lastAddTime;

	// static instance
	private static SkillManager _instance;
	
	void Start () {
		_instance = this;
		_tempArray = new int[QUEUE_SIZE];
	}
	
	void Update () {
	}
	
	public static SkillManager GetInstance()
	{
		return _instance;
	}

	public void InitSkill() 
	{
		if (_queue != null)
			return;

		_queue = new Queue();
		_skills = new ArrayList();
		// Every pattern here has length 2 and repeats one type, so skill n fits when the two
		// newest entries are both type n, and at most one skill fits at a time.
		_skills.Add(new Skill(1, 2, 1, 1));
		_skills.Add(new Skill(2, 2, 2, 2));
		_skills.Add(new Skill(3, 2, 3, 3));
		_skills.Add(new Skill(4, 2, 4, 4));
		_skills.Add(new Skill(5, 2, 5, 5));
		_skills.Add(new Skill(6, 2, 6, 6));
		_skills.Add(new Skill(7, 2, 7, 7));
	}

	
	public bool AddTypeEx(int type)
	{
		System.DateTime time = System.DateTime.Now;
		
		// _lastAddTime starts at DateTime's default minimum, so the first call always passes. A
		// rejected call is not queued and does not reset the timer.
		if (time.Subtract(_lastAddTime).TotalMilliseconds < MIN_ADD_INTERVAL_MS) {
			return false;
		}
		
		_lastAddTime = time;
		if (_queue.Count >= QUEUE_SIZE) {
			_queue.Dequeue();
		}
		
		_queue.Enqueue(type);
		DisplayQueue();
		return CheckSkillsEx();
	}
	
	public void AddType(int type)
	{
		if (_queue.Count >= QUEUE_SIZE) {
			_queue.Dequeue();
		}
		
		_queue.Enqueue(type);
		DisplayQueue();
		CheckSkills();

	}
	
	public void DisplayQueue()
	{	
	}
	
	public bool CheckSkillsEx()
	{
		foreach (Skill s in _skills) {
			if (s.IsFit(_queue)) {
				return true;
			}
		}
		
		return false;
	}
	
	public void CheckSkills()
	{
		foreach (Skill s in _skills) {
			if (s.IsFit(_queue)) {
				InvokeSkill(s.GetSkillID());
			}
		}
	}
	
	/// <summary>
	/// Counts how many entries at the newest end equal the newest type; for a queue 3,1,2,2,2
	/// (oldest first) it returns 3, and an empty queue also returns 1.
	/// </summary>
	public int GetRepeatCount()
	{
		int cnt = 1;
		if (_queue.Count <= 0)
			return cnt;
		
		int at = 0;
		foreach (int i in _queue) {
			_tempArray[at++] = i;
		}	
		
		int n = _tempArray[_queue.Count - 1];
		at = _queue.Count - 2;
				
		for (; at>=0; at--) {
			if (_tempArray[at] != n) {
				break;
			}
			cnt++;
		}
		return cnt;
	}

	
	public void InvokeSkill(int skillID)
	{
    }
	
	private class Skill {
		private int _skillID;
		private int _typeCount;
		private int[] _skillTypes;
		private int[] _tempArray;
		
		public Skill(int skillID, int count, params int[] arr)
		{
			_skillID = skillID;
			_typeCount = count;
			_skillTypes = new int[QUEUE_SIZE];
			_tempArray = new int[QUEUE_SIZE];
			
			for (int i=0; i<count; i++) {
				_skillTypes[i] = arr[i];
			}
		}
		
		/// <summary>
		/// Copies the queue oldest first, then walks back from the newest entry, comparing it with
		/// _skillTypes[0], the entry before it with [1], and so on. So pattern 1,2 fits a queue
		/// that ends ...,2,1, and a queue with fewer entries than _typeCount never fits.
		/// </summary>
		public bool IsFit(Queue queue) {
			if (queue.Count < _typeCount) {
				return false;
			}
				
			int at = 0;
			int at2 = 0;
			foreach (int i in queue) {
				_tempArray[at2++] = i;
			}	
			
			at2 = queue.Count - 1;			
			for (; at2>=0; at2--) {
				if (_tempArray[at2] != _skillTypes[at]) {
					return false;
				}
				
				at++;
				if (at == _typeCount) {
					return true;
				}
			}
			
			return false;
		}
		
		public int GetSkillID()
		{
			return _skillID;
		}
	}
};
