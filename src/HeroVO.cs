/*
 * Describes one hero's base stats and derives each stat for a given hero level. Nearly every stat
 * is a base value plus a per-level factor that starts counting at a threshold level: once the
 * level passes the threshold, value = base + (level - threshold) * factor, and otherwise it is the
 * base. GetAttackDamage, GetCriticalAmt and Dodge also draw from Unity's random generator, so they
 * can return a different result on each call. The class keeps no state besides its fields and
 * needs no call order; every field holds its default (zero, false or null) until set through its
 * property.
 */
using UnityEngine;

public class HeroVO {
	// Identity related status
	private int		heroID;		// hero identify
	private int		heroType;	// 0: Fire, 1: Water, 2:Wood, 3: Stone, 4: Metal, 5: Black, 6: White
	private string	name;		// display name
	private string	image;		// image file name
	private string	detail;		// detail description

	// Life related status
	private int		lifeBase;			// Life base amount, if lifeFactorLevel = 0 or lifeFactor =0 
	private int		lifeFactor;			// if lifeFactorLevel = 0 or control by player level: 
	private int		lifeFactorLevel;    // if hero level > lifeFactorLevel, life = LifeBase + (Level - LifeFactorLevel) * LifeFactor

	// Attack related status
	private int		attackRangeMin;		// Attack base range, Attack point normal is between [AttackBaseMin, AttackBaseMax]
	private int		attackRangeMax;
	private int 	attackFactor;		// if AttackFactorLevel  = 0 or control by player level:
	private int		attackFactorLevel;	// if hero level > attackFactorLevel, attack = [AttackBaseMin, AttackBaseMax] + (Level - AttackFactorLevel) * AttackFactor

	// when critical attack, attack point is multipled by critical amount.
	private float 	critRate;			// critical rate, probility that critical attack
	private float	critAmt;			// critial amount
	private float	critFactor;			// if critFactorLevel = 0 or control by player level:
	private int 	critFactorLevel;	// if Level > critFactorLevel, criticalRate = critialRate + (Level - critFactorLevel) * critFactor
	private bool    critAll;			// if true, every attack is critical

	// vampire attack point is added from attack point
	// vampire = attack * vampire amount;
	private float	vampireAmt;				// vampireAmt = 0 ~ 1
	private float	vampireFactor;			// if vampireFactorLevel = 0 or control by player level:
	private int		vampireFactorLevel;		// if Level > vampireFactorLevel, vampireAmt = VampireAmt + (Level - vampireFactorLevel) * vampireFactor
	private bool    vampireAll;				// if true, every attack is vampire

	// sputtering = hero attack point affect to multiple targe
	private float 	sputteringAmt;				// sputteringAmt = 0 ~ 1
	private float	sputteringFactor;			// if sputteringFactorLevel = 0 or control by player level:	
	private int 	sputteringFactorLevel;		// if Level > sputteringFactorLevel, sputteringAmt = sputteringAmt + (Level - sputteringFactorLevel) * sputteringFactor
	private bool    sputteringAll;				// if true, every attack is sputtering

	// dodge attack point is not added to amges.
	private float	dodgeRate;			// dodge rate, probility that dodge attack
	private float 	dodgeAmt;			// dodge amount
	private float 	dodgeFactor;		// if dodgeFactorLevel = 0 or control by player level:
	private int		dodgeFactorLevel;	// if Level > dodgeFactorLevel, dodgeAmt = dodgeRate + (Level - dodgeFactorLevel) * dodgeFactor;
	private bool    dodgeAll;			// if true, every attack is dodge

	// attack superimposed = target(Stone) is attacked or avoided, the subject get a superimposed amount(attactSuperimposedAmt)
	private int		attackSuperimposedAmt;		// if target(Stone) is avoided, the subject get a superimposed amount
	private int		attackSuperimposedFactor;	// if ASFL = 0 or control by player level:
	private int		attackSuperimposedFactorLevel;	// if Level > ASFL, atacSupAmt = ASAmt + (Level - ASFLevel) * ASF

	// Heal
	private float	healAmt;			// if destroied a life-tree, will change  genral amount into heal amount 
	private float healFactor;			// if HealFactorLevel = 0 or control by player level:
	private int healFactorLevel;	// if Level > HealFactorLevel, HealAmt = HealAmt + (Level - HealFactorLevel) * HealFactor
	private bool    healAll;			// if true, every attack is Heal

	// Attack Plus
	private int		attackPlusAmt;			// if target(Black) is avoided, the subject get a attack plus amt;
	private int		attackPlusFactor;		// if AttackPlusFactorLevel = 0 or control by player level:
	private int 	attackPlusFactorLevel;	// if Level > AttackPlusFactorLevel, AttackPlusAmt = AttackPlusAmt + (Level - AttackPlusFactorLevel) * AttackPlusFactor

	// Protection
	private float 	protectionPercent;			// if target(Black) is avoided, the subject in group members get a attack plus amt;
	private float 	protectionFactor;			// if ProtectionFactorLevel = 0 or control by player level:
	private int 	protectionFactorLevel;		// if Level > ProtectionFactorLevel, Protection = ProtectionPercent + (Level - ProtectionFactorLevel) * ProtectionFactor
	private bool    protectionAll;				// if true, every attack is Protection

	public HeroVO() {
		
	}

	
	public int HeroID {
		get { return heroID; }
		set { heroID = value; }		
	}

	
	public int HeroType{
		get { return heroType; }
		set { heroType = value; }		
	}
	
	public string Name{
		get { return name; }
		set { name = value; }		
	}
	

	public string Image{
		get { return image; }
		set { image = value; }		
	}
	
	public string Detail{
		get { return detail; }
		set { detail = value; }		
	}
	
	public int LifeBase{
		get { return lifeBase; }
		set { lifeBase = value; }		
	}
	
	/// <summary>
	/// Scales life by level, then multiplies by 1.5, and the int cast truncates toward zero.
	/// Example: lifeBase 100, lifeFactor 10 and lifeFactorLevel 3 at level 5 give 100 + 2 * 10 =
	/// 120, then 180; at level 2 the base 100 gives 150, and a life of 101 gives 151.
	/// </summary>
	public int GetLifeCount(int level)
	{
		int life;
		// At a level equal to the threshold both branches return the base, because the level
		// difference is zero. The same holds for every stat below, so getters that test >= and
		// getters that test <= return the same values.
		if (level >= lifeFactorLevel) 
			life = lifeBase + (level - lifeFactorLevel) * lifeFactor;
		else
			life = lifeBase;

		life = (int)(life * 1.5f);
		return life;
	}

    public string GetSpecialSkillDesc(int level)
    {
        return "No";
    }

    public string GetHeroTip(int level)
    {
        return "No";
    }

	public int LifeFactor{
		get { return lifeFactor; }
		set { lifeFactor = value; }		
	}
	
	public int LifeFactorLevel{
		get { return lifeFactorLevel; }
		set { lifeFactorLevel = value; }		
	}
	
	public int AttackRangeMin{
		get { return attackRangeMin; }
		set { attackRangeMin = value; }		
	}
	
	/// <summary>
	/// Applies the same bonus as GetAttackDamage to the lower bound, so GetAttackMin and
	/// GetAttackMax bracket every value GetAttackDamage can return at that level.
	/// </summary>
	public int GetAttackMin(int level){
		if (level >= attackFactorLevel)
			return attackRangeMin + (level - attackFactorLevel) * attackFactor;
		else
			return attackRangeMin;
	}
	
	public int GetAttackMax(int level){
		if (level >= attackFactorLevel)
			return attackRangeMax + (level - attackFactorLevel) * attackFactor;
		else
			return attackRangeMax;
	}

	/// <summary>
	/// Rolls a base value, then adds the level bonus. Example: a range of 5..8 with attackFactor 3
	/// and attackFactorLevel 2 at level 4 gives a roll of 5 to 8 plus 6, so 11 to 14.
	/// </summary>
	public int GetAttackDamage(int level) 
	{
		// Unity's integer Random.Range leaves out its upper bound, so the +1 lets attackRangeMax
		// be rolled; when min equals max the roll is always that value.
		int baseDamage = UnityEngine.Random.Range(attackRangeMin, attackRangeMax+1);
		
		int damage;
		if (level >= attackFactorLevel) {
			damage = baseDamage + (level - attackFactorLevel) * attackFactor;
		} else {
			damage = baseDamage;
		}
		
		return damage;
	}
	
	public int AttackRangeMax{
		get { return attackRangeMax; }
		set { attackRangeMax = value; }		
	}
	
	public int AttackFactor{
		get { return attackFactor; }
		set { attackFactor = value; }		
	}
	
	public int AttackFactorLevel{
		get { return attackFactorLevel; }
		set { attackFactorLevel = value; }		
	}
	
	public float CritRate{
		get { return critRate; }
		set 
		{ 
			critRate = value; 
		}		
	}
	
	/// <summary>
	/// Returns the damage multiplier for one attack: 1 for a normal hit, critAmt for a critical
	/// one. Both early checks read the unscaled fields, so a base critRate of zero never crits at
	/// any level, and a critAmt below 1 is never applied.
	/// </summary>
	public float GetCriticalAmt(int level){
		if (critRate <= 0){
			return 1;
		}
		
		if (critAmt < 1){
			return 1;
		}
		
		// Compares an integer draw from 0 to 999 with the level-scaled rate times 1000; a rate of
		// 0.25 succeeds on draws 0 through 250, and a rate of 1 or more succeeds on every draw.
		if (Random.Range(0, 1000) <= GetCriticalRate(level) * 1000){
			return critAmt;
		}else{
			return 1;
		}
	}
	
	
	/// <summary>
	/// Level-scaled critical chance with no clamping; critRate 0.1, critFactor 0.02 and
	/// critFactorLevel 5 at level 10 give 0.1 + 5 * 0.02 = 0.2.
	/// </summary>
	public float GetCriticalRate(int level){			
		float rate;
		if (level <= critFactorLevel){
			rate = critRate;
		}else{
			rate = critRate + (level - critFactorLevel) * critFactor;
		}
		return rate;
	}
	
	public float CritAmt{
		get { return critAmt; }
		set { critAmt = value; }		
	}
	
	public float CritFactor{
		get { return critFactor; }
		set { critFactor = value; }		
	}
	
	public int CritFactorLevel{
		get { return critFactorLevel; }
		set { critFactorLevel = value; }		
	}
	
	public bool CritAll{
		get { return critAll; }
		set { critAll = value; }		
	}
	
	
	public float VampireAmt{
		get { return vampireAmt; }
		set { vampireAmt = value; }		
	}
	
	/// <summary>
	/// Scales vampireAmt the same way with no clamping, so a high level or a large factor can push
	/// the result above 1.
	/// </summary>
	public float GetVampireAmt(int level){
		if (level <= vampireFactorLevel){
			return vampireAmt;
		}else{
			return vampireAmt + (level - vampireFactorLevel) * vampireFactor;
		}
	}
	
	public float VampireFactor{
		get { return vampireFactor; }
		set { vampireFactor = value; }		
	}
	
	public int VampireFactorLevel{
		get { return vampireFactorLevel; }
		set { vampireFactorLevel = value; }		
	}
	
	public bool VampireAll{
		get { return vampireAll; }
		set { vampireAll = value; }		
	}
	
	public float SputteringAmt{
		get { return sputteringAmt; }
		set { sputteringAmt = value; }		
	}
	
	/// <summary>
	/// Checks the unscaled sputteringAmt first: a base at or below 0 yields 0 and a base at or
	/// above 1 yields 1 at any level. Only a base strictly between the two gets the level bonus,
	/// and that sum is not clamped.
	/// </summary>
	public float GetSputteringAmt(int level){
		if (SputteringAmt <= 0){
			return 0;
		}
		if (SputteringAmt >= 1){
			return 1;
		}
		
		if (level >= sputteringFactorLevel){
			return sputteringAmt + (level - sputteringFactorLevel) * sputteringFactor;
		}
		return sputteringAmt;
	}
	
	public float SputteringFactor{
		get { return sputteringFactor; }
		set { sputteringFactor = value; }	
	}
	
	public int SputteringFactorLevel{
		get { return sputteringFactorLevel; }
		set { sputteringFactorLevel = value; }		
	}
	
	public bool SputteringAll{
		get { return sputteringAll; }
		set { sputteringAll = value; }		
	}
	
	public float DodgeRate{
		get { return dodgeRate; }
		set 
		{ 
			dodgeRate = value; 
		}		
	}
	
	public float DodgeAmt{
		get { return dodgeAmt; }
		set { dodgeAmt = value; }		
	}
	
	/// <summary>
	/// Rolls whether one attack is dodged. The draw runs from 0 to 999 and must be strictly below
	/// the chance times 1000, so a chance of 0.1 succeeds on draws 0 through 99. A chance of zero
	/// or less never dodges, and a chance of 1 or more always does.
	/// </summary>
	public bool Dodge(int level){
		float dAmt = GetDodgeAmt(level);
		if (Random.Range(0, 1000) < dAmt * 1000){
			return true;
		}else{
			return false;
		}
	}
	
	/// <summary>
	/// Scales dodgeRate; for example, dodgeRate 0.05, dodgeFactor 0.01 and dodgeFactorLevel 2 at
	/// level 6 give 0.09.
	/// </summary>
	public float GetDodgeAmt(int level){
		if (level <= dodgeFactorLevel){
			return dodgeRate;
		}else{
			return dodgeRate + (level - dodgeFactorLevel) * dodgeFactor;
		}
	}
	
	public float DodgeFactor{
		get { return dodgeFactor; }
		set { dodgeFactor = value; }		
	}
	
	public int DodgeFactorLevel{
		get { return dodgeFactorLevel; }
		set { dodgeFactorLevel = value; }		
	}
	
	public bool DodgeAll{
		get { return dodgeAll; }
		set { dodgeAll = value; }		
	}
	
	public int AttackSuperimposedAmt{
		get { return attackSuperimposedAmt; }
		set { attackSuperimposedAmt = value; }		
	}
	
	/// <summary>
	/// Pure integer scaling; amount 2, factor 1 and factor level 3 at level 7 give 2 + 4 * 1 = 6.
	/// </summary>
	public int GetAttackSuperimposedAmt(int level) {
		if (level >= attackSuperimposedFactorLevel) {
			return attackSuperimposedAmt + (level - attackSuperimposedFactorLevel) * attackSuperimposedFactor;
		} else {
			return attackSuperimposedAmt;
		}
	}
	
	public int AttackSuperimposedFactor{
		get { return attackSuperimposedFactor; }
		set { attackSuperimposedFactor = value; }		
	}
	
	public int AttackSuperimposedFactorLevel{
		get { return attackSuperimposedFactorLevel; }
		set { attackSuperimposedFactorLevel = value; }		
	}
	
	public float HealAmt{
		get { return healAmt; }
		set { healAmt = value; }		
	}
	
	/// <summary>
	/// Adds the float bonus to healAmt and truncates the sum toward zero. Example: healAmt 2.5,
	/// healFactor 0.5 and healFactorLevel 1 at level 4 give 4.0, returned as 4; a sum of 4.9 would
	/// also return 4.
	/// </summary>
	public int GetHealAmt(int level)
	{
		if (level >= healFactorLevel) {
			return (int)(HealAmt + (level - healFactorLevel) * healFactor);
		}
		return (int)HealAmt;
	}
	
	public float HealFactor{
		get { return healFactor; }
		set { healFactor = value; }		
	}
	
	public int HealFactorLevel{
		get { return healFactorLevel; }
		set { healFactorLevel = value; }		
	}
	
	public bool HealAll{
		get { return healAll; }
		set { healAll = value; }		
	}
	
	public int  AttackPlusAmt{
		get { return attackPlusAmt;}
		set { attackPlusAmt = value;}
	}
	
	public int GetAttackPlusAmt(int level) 
	{
		if (level >= attackPlusFactorLevel) {
			return attackPlusAmt + (level - attackPlusFactorLevel) * attackPlusFactor;
		}
		return attackPlusAmt;
	}

	
	public int AttackPlusFactor{
		get { return attackPlusFactor; }
		set { attackPlusFactor = value; }		
	}
	
	public int AttackPlusFactorLevel{
		get { return attackPlusFactorLevel; }
		set { attackPlusFactorLevel = value; }		
	}
	
	public float ProtectionPercent{
		get { return protectionPercent; }
		set { protectionPercent = value; }		
	}
	
	public float ProtectionFactor{
		get { return protectionFactor; }
		set { protectionFactor = value; }		
	}
	
	public int ProtectionFactorLevel{
		get { return protectionFactorLevel; }
		set { protectionFactorLevel = value; }		
	}
	
	/// <summary>
	/// Returns the scaled protection as a float with no clamping or rounding; 0.1 plus three levels
	/// of 0.05 gives 0.25.
	/// </summary>
	public float GetProtectionAmt(int level)
	{
		if (level >= protectionFactorLevel) {
			return (protectionPercent + (level - protectionFactorLevel) * ProtectionFactor);
		}
		return protectionPercent;
	}
	
	public bool ProtectionAll{
		get { return protectionAll; }
		set { protectionAll = value;  }		
	}
};
