/*
 * Holds the fixed table of 45 levels and keeps each level's unlock and pass flags in a saved
 * binary record. Start fills the table from code and then overlays the saved flags. Every change
 * made through PassLevel, UnlockLevel or UnlockNextLevel rewrites the whole record through Flush.
 * Names, images and attack gaps always come from code; only the two flags are persisted.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelManager : MonoBehaviour {

	private const string RECORD_NAME = "LevelRecord";
	private const int RECORD_NUM = 45 * 2;
	/// <summary>
	/// Two bytes per level for 45 levels: the unlock flag at offset 2i and the pass flag at 2i+1. A
	/// saved record must be exactly this length to be accepted.
	/// </summary>
	private const int RECORD_LEN = 45 * 2;
	private const bool LEVEL_DEBUG = false;

	/// <summary>
	/// Set in Start, so GetInstance returns null until this component has started.
	/// </summary>
	private static LevelManager _instance;
	/// <summary>
	/// Holds LevelVO objects in level order, so list index i is level number i+1.
	/// </summary>
	private ArrayList levels;

	// Use this for initialization
	void Start () {
		_instance = this;
		levels = new ArrayList();
		// Defaults must be built before parsing, because ParseRecord only overwrites flags on
		// objects already in the list.
		Init();
	}
	
	/// <summary>
	/// Only level 1 starts unlocked. Attack gaps step down in groups of five, from 10000 through
	/// 9000, 8000 and so on to 2000, then 1500 and 1000 for the last two levels.
	/// </summary>
	private void InitDefault() {

		//Unlock First Level
		LevelVO vo = new LevelVO();
		vo.Level = 1;
		vo.Name = "Level 1";
		vo.Description = "Level description";
		vo.Image = "level1";
		vo.Unlock = true;
		vo.Pass = false;
		vo.AttackGap = 10000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 2;
		vo.Name = "Level 2";
		vo.Description = "Leve2 description";
		vo.Image = "level2";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 10000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 3;
		vo.Name = "Level 3";
		vo.Description = "Leve3 description";
		vo.Image = "level3";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 10000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 4;
		vo.Name = "Level 4";
		vo.Description = "Leve4 description";
		vo.Image = "level4";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 10000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 5;
		vo.Name = "Level 5";
		vo.Description = "Leve5 description";
		vo.Image = "level5";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 10000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 6;
		vo.Name = "Level 6";
		vo.Description = "Leve6 description";
		vo.Image = "level6";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 9000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 7;
		vo.Name = "Level 7";
		vo.Description = "Leve7 description";
		vo.Image = "level7";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 9000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 8;
		vo.Name = "Level 8";
		vo.Description = "Leve8 description";
		vo.Image = "level8";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 9000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 9;
		vo.Name = "Level 9";
		vo.Description = "Leve9 description";
		vo.Image = "level9";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 9000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 10;
		vo.Name = "Level 10";
		vo.Description = "Leve10 description";
		vo.Image = "level10";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 9000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 11;
		vo.Name = "Level 11";
		vo.Description = "Leve 11 description";
		vo.Image = "level11";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 8000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 12;
		vo.Name = "Level 12";
		vo.Description = "Leve 12 description";
		vo.Image = "level12";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 8000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 13;
		vo.Name = "Level 13";
		vo.Description = "Leve 13 description";
		vo.Image = "level13";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 8000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 14;
		vo.Name = "Level 14";
		vo.Description = "Leve 14 description";
		vo.Image = "level14";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 8000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 15;
		vo.Name = "Level 15";
		vo.Description = "Leve 15 description";
		vo.Image = "level15";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 8000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 16;
		vo.Name = "Level 16";
		vo.Description = "Leve 16 description";
		vo.Image = "level16";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 7000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 17;
		vo.Name = "Level 17";
		vo.Description = "Leve 17 description";
		vo.Image = "level17";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 7000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 18;
		vo.Name = "Level 18";
		vo.Description = "Leve 18 description";
		vo.Image = "level18";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 7000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 19;
		vo.Name = "Level 19";
		vo.Description = "Leve 19 description";
		vo.Image = "level19";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 7000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 20;
		vo.Name = "Level 20";
		vo.Description = "Leve 20 description";
		vo.Image = "level20";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 7000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 21;
		vo.Name = "Level 21";
		vo.Description = "Leve 21 description";
		vo.Image = "level21";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 6000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 22;
		vo.Name = "Level 22";
		vo.Description = "Leve 22 description";
		vo.Image = "level22";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 6000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 23;
		vo.Name = "Level 23";
		vo.Description = "Leve 23 description";
		vo.Image = "level23";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 6000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 24;
		vo.Name = "Level 24";
		vo.Description = "Leve 24 description";
		vo.Image = "level24";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 6000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 25;
		vo.Name = "Level 25";
		vo.Description = "Leve 25 description";
		vo.Image = "level25";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 6000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 26;
		vo.Name = "Level 26";
		vo.Description = "Leve 26 description";
		vo.Image = "level26";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 5000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 27;
		vo.Name = "Level 27";
		vo.Description = "Leve 27 description";
		vo.Image = "level27";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 5000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 28;
		vo.Name = "Level 28";
		vo.Description = "Leve 28 description";
		vo.Image = "level28";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 5000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 29;
		vo.Name = "Level 29";
		vo.Description = "Leve 29 description";
		vo.Image = "level29";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 5000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 30;
		vo.Name = "Level 30";
		vo.Description = "Leve 30 description";
		vo.Image = "level30";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 5000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 31;
		vo.Name = "Level 31";
		vo.Description = "Leve 31 description";
		vo.Image = "level31";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 4000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 32;
		vo.Name = "Level 32";
		vo.Description = "Leve 32 description";
		vo.Image = "level32";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 4000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 33;
		vo.Name = "Level 33";
		vo.Description = "Leve 33 description";
		vo.Image = "level33";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 4000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 34;
		vo.Name = "Level 34";
		vo.Description = "Leve 34 description";
		vo.Image = "level34";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 4000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 35;
		vo.Name = "Level 35";
		vo.Description = "Leve 35 description";
		vo.Image = "level35";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 4000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 36;
		vo.Name = "Level 36";
		vo.Description = "Leve 36 description";
		vo.Image = "level36";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 3000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 37;
		vo.Name = "Level 37";
		vo.Description = "Leve 37 description";
		vo.Image = "level37";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 3000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 38;
		vo.Name = "Level 38";
		vo.Description = "Leve 38 description";
		vo.Image = "level38";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 3000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 39;
		vo.Name = "Level 39";
		vo.Description = "Leve 39 description";
		vo.Image = "level39";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 3000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 40;
		vo.Name = "Level 40";
		vo.Description = "Leve 40 description";
		vo.Image = "level40";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 3000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 41;
		vo.Name = "Level 41";
		vo.Description = "Leve 41 description";
		vo.Image = "level41";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 2000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 42;
		vo.Name = "Level 42";
		vo.Description = "Leve 42 description";
		vo.Image = "level42";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 2000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 43;
		vo.Name = "Level 43";
		vo.Description = "Leve 43 description";
		vo.Image = "level43";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 2000;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 44;
		vo.Name = "Level 44";
		vo.Description = "Leve 44 description";
		vo.Image = "level44";
		vo.Unlock = false;
		vo.Pass = false;
		// Level 44 breaks the group-of-five pattern with its own gap.
		vo.AttackGap = 1500;
		levels.Add(vo);

		vo = new LevelVO();
		vo.Level = 45;
		vo.Name = "Level 45";
		vo.Description = "Leve 45 description";
		vo.Image = "level45";
		vo.Unlock = false;
		vo.Pass = false;
		vo.AttackGap = 1000;
		levels.Add(vo);


	}
	
	private void Init() {
		InitDefault();
		// Loads the saved bytes under the record name; the result decides whether the defaults
		// stand or get overlaid.
		ParseRecord(DataManager.loadRecord(LevelManager.RECORD_NAME));
	}
	
	/// <summary>
	/// Restores flags from a saved record. A record of the wrong length is discarded and replaced
	/// on disk with the current defaults.
	/// </summary>
	private void ParseRecord(byte[] data) {

		// A 90-byte record passes. Any other length, including empty, leaves the defaults in place
		// and saves them.
		if (data.Length == 0 || data.Length != LevelManager.RECORD_LEN) {
			Debug.Log("Level parse record failed.");
			Flush();
			return;
		}

		Debug.Log("Level parse record succeed.");
		
		// Reads one byte pair per level. With 45 levels, the last pair is bytes 88 and 89, which
		// fills the record exactly.
		for (int i = 0; i < levels.Count; ++i) {
			LevelVO v = levels[i] as LevelVO;
			// BitConverter.ToBoolean treats any nonzero byte as true.
			v.Unlock = BitConverter.ToBoolean(data, i * 2);
			v.Pass = BitConverter.ToBoolean(data, i * 2 + 1);
		}
	}
	
	/// <summary>
	/// Serialises every level's flags into a fresh buffer and saves it in place of the old record.
	/// </summary>
	public void Flush() {
		// Slots for levels beyond the list's length stay zero, which reads back as locked and not
		// passed.
		byte[] binData = new byte[LevelManager.RECORD_LEN];
		for (int i = 0; i < levels.Count; ++i) {
			LevelVO v = levels[i] as LevelVO;
			// BitConverter.GetBytes on a bool yields a single byte, 1 or 0, which is copied into
			// the level's slot.
			BufferTool.CopyMemory(binData, i * 2, BitConverter.GetBytes(v.Unlock), 0, 1);
			BufferTool.CopyMemory(binData, i * 2 + 1, BitConverter.GetBytes(v.Pass), 0, 1);
		}
		DataManager.saveRecord(LevelManager.RECORD_NAME, binData);
	}
	
	public static LevelManager GetInstance() {
		return _instance;
	}
	
	/// <summary>
	/// Returns the live list, so changes a caller makes to its LevelVO objects reach memory but are
	/// saved only at the next Flush.
	/// </summary>
	public ArrayList GetLevels() {
		return levels;
	}
	
	/// <summary>
	/// Takes a zero-based list index, unlike PassLevel, UnlockLevel and GetAttackGap, which take
	/// one-based level numbers.
	/// </summary>
	public LevelVO GetLevel(int index) {
		// Returns null for any index outside 0 to Count-1.
		if (index < 0 || index > levels.Count - 1) return null;
		return levels[index] as LevelVO;
	}
	
	public int GetTotalLevels() {
		return levels.Count;
	}
	
	public void PassLevel(int level) {
		
		Debug.Log("pass level =" + level);
		
		// Converts the one-based level number to a list index, so level 1 is index 0; level 0 or
		// 46 is ignored.
		int index = level - 1;
		if (index < 0 || index >= levels.Count) return;
		// An already passed level returns here, so the record is not rewritten.
		if ((levels[index] as LevelVO).Pass) return;
		
		(levels[index] as LevelVO).Pass = true;
		Debug.Log("pass level Flush" + level);
		Flush();
	}
	
	public void UnlockLevel(int level) {
		
		Debug.Log("unlock level =" + level);
		
		int index = level - 1;
		if (index < 0 || index >= levels.Count) return;
		// Already unlocked levels return early and skip the save.
		if ((levels[index] as LevelVO).Unlock) return;
		
		(levels[index] as LevelVO).Unlock = true;
		Debug.Log("unlock level Flush" + level);
		Flush();
	}
	
	/// <summary>
	/// Unlocks the first locked level in list order and saves. If every level is already unlocked,
	/// nothing changes and nothing is saved.
	/// </summary>
	public void UnlockNextLevel() {
		LevelVO v;
		int i = 0;
		for(; i < levels.Count; ++i) {
			v = levels[i] as LevelVO;
			if (!v.Unlock) break;
		}
		
		// The loop runs to the end only when no locked level was found.
		if (i == levels.Count) return;
		(levels[i] as LevelVO).Unlock = true;
		Flush();
	}

	/// <summary>
	/// Returns the attack gap for a one-based level number, or -1 when the number is out of range.
	/// For example, level 44 gives 1500.
	/// </summary>
	public int GetAttackGap(int level) {

		int index = level - 1;
		if (index < 0 || index >= levels.Count) return -1;
		
		return (levels[index] as LevelVO).AttackGap;		

	}
	
	
}
