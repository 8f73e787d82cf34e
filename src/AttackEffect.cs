/*
 * Spawns an elemental projectile effect that flies between the two sides of the screen. Both
 * public entry points call one builder and differ only in direction. The builder picks a prefab by
 * type, parents the clone to the UI camera and passes flight and damage data to its BuletScript.
 * GetInstance returns null until Start has run.
 */
using UnityEngine;

public class AttackEffect : MonoBehaviour {
	
	public GameObject attackEffectFirePrefab;
	public GameObject attackEffectWaterPrefab;
	public GameObject attackEffectMetalPrefab;
	public GameObject attackEffectStonePrefab;
	public GameObject attackEffectWoodPrefab;
	public GameObject attackEffectBlackPrefab;
	public GameObject attackEffectLightPrefab;
	
	private static AttackEffect _instance;
	
	// Use this for initialization
	void Start () {
		_instance = this;
	}
	
	public static AttackEffect GetInstance()
	{
		return _instance;
	}
	
	private void InvokeAttackingEffectExt(int fromIndex, int toIndex, int type, bool magic, int damageAmt)
	{
		// Direction only swaps the x ends: magic attacks fly from -435 to 380, and others fly from
		// 380 to -435.
		int fromX, fromY, toX, toY;
		if(magic)
		{
			fromX = -435;
			toX = 380;
		}
		else
		{
			fromX = 380;
			toX = -435;
		}
		
		// Rows are 90 units apart from a top of 200, so index 0 gives y 200 and index 2 gives y
		// 20.
		fromY = 200 - fromIndex * 90;
		toY = 200 - toIndex * 90;
		GameObject obj = null;
		switch (type) {
		// Type codes 1-7 choose fire, water, metal, wood, stone, black and light; wood and stone
		// come in the reverse order of the field list.
		case 1:
			obj = Instantiate(attackEffectFirePrefab) as GameObject;
			break;
		case 2:
			obj = Instantiate(attackEffectWaterPrefab) as GameObject;
			break;
		case 3:
			obj = Instantiate(attackEffectMetalPrefab) as GameObject;
			break;
		case 4:
			obj = Instantiate(attackEffectWoodPrefab) as GameObject;
			break;
		case 5:
			obj = Instantiate(attackEffectStonePrefab) as GameObject;
			break;
		case 6:
			obj = Instantiate(attackEffectBlackPrefab) as GameObject;
			break;
		case 7:
			obj = Instantiate(attackEffectLightPrefab) as GameObject;
			break;
		}
		
		// A type outside 1-7 has no prefab and creates no effect.
		if (obj == null) return;
		
		// Reparenting first makes the positions local to the UI camera, and scale is then reset to
		// 1.
		obj.transform.parent = UIManager.GetInstance().GetCamera().transform;
		obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		BuletScript bs = obj.GetComponent(typeof(BuletScript)) as BuletScript;
		bs.SetStartPosition(fromX, fromY, toX, toY, toIndex);
		bs.SetAttackData(damageAmt, magic, type);
	}
	
	public void InvokeAttackingEffect(int fromIndex, int toIndex, int type, int damageValue)
	{
		InvokeAttackingEffectExt(fromIndex, toIndex, type, true, damageValue);
	}
	
	public void InvokeBeAttackingEffect(int fromIndex, int toIndex, int type, int damageValue)
	{
		InvokeAttackingEffectExt(fromIndex, toIndex, type, false, damageValue);
	}
	
	public void InvokeAttackEffect(int index, int type)
	{
	}
	
	public void InvokeBeAttackEffect(int index, int type)
	{
	}
	
}
