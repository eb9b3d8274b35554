/*
 * Arrow tower parameters. Every upgrade costs 100 × level², so going from level 3 to 4 costs 900.
 * Damage, range and reload time each come from LinearFunction, given values for level 1 and level
 * 10 plus the current level; damage and range are truncated to whole numbers. Projectiles fly at
 * speed 80.
 */
using UnityEngine;

public class TowerType0Script : TowerScript {
	
	private int type = 0;
	private string towerName = "Arrow\n Tower";
	
	private int projSpeed = 80;
	
	private MathFunctions mathFunctions = new MathFunctions();
	
	public override int GetNextPowerCost(int powerLevel)
	{
		return (int)(Mathf.Pow(powerLevel, 2) * 100);
	}
	
	public override int GetNextRangeCost(int rangeLevel)
	{
		return (int)(Mathf.Pow(rangeLevel, 2) * 100);
	}
	
	public override int GetNextSpeedCost(int speedLevel)
	{
		return (int)(Mathf.Pow(speedLevel, 2) * 100);
	}
	
	public override int GetDamageValue(int powerLevel)
	{
		
		return (int)(mathFunctions.LinearFunction(1, 4.0f, 10, 50.0f, powerLevel));
	}
	
	public override float GetRangeValue(int rangeLevel)
	{
		return (int)(mathFunctions.LinearFunction(1, 20.0f, 10, 50.0f, rangeLevel));
	}
	
	public override float GetSpeedValue(int speedLevel)
	{
		return mathFunctions.LinearFunction(1, 1.5f, 10, 0.7f, speedLevel);
	}
	
	public override int GetTowerType()
	{
		return type;
	}
	
	public override string GetName()
	{
		return towerName;
	}
	
	public override int GetProjectileSpeed()
	{
		return projSpeed;
	}
}
