/*
 * Plain data object for one level. It holds the display fields from LevelManager's table plus the
 * unlock and pass flags that LevelManager saves and restores. The setters do no validation.
 */
using UnityEngine;
using LitJson;

public class LevelVO
{
	private int level;
	private string image;
	private string name;
	private string description;
	private bool unlock;
	private bool pass;
	private int attackGap;
	
	public int Level {
		get { return this.level; }
		set { level = value;}
	}
	
	public string Image {
		get { return this.image; }
		set { image = value; }
	}
	public string Name {
		get { return this.name; }
		set { name = value; }
	}
	public string Description {
		get { return this.description; }
		set { description = value; }
	}
	/// <summary>
	/// The only properties LevelManager writes to or reads from the saved record.
	/// </summary>
	public bool Unlock {
		get { return this.unlock; }
		set { unlock = value; }
	}
	public bool Pass {
		get { return this.pass; }
		set { pass = value; }
	}
	public int AttackGap {
		get { return this.attackGap; }
		set { attackGap = value; }
	}
}
