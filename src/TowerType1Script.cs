/*
 * Cannon tower parameters. Each upgrade costs 100 × level² plus 100 × level, so going from level 3
 * to 4 costs 900 + 300 = 1200. Damage, range and reload time come from LinearFunction, given
 * values for level 1 and level 10 plus the current level; only damage is truncated, while range
 * and reload time stay fractional. Projectiles fly at speed 100.
 */
using UnityEngine;

public class TowerType1Script : TowerScript {
	
	private int type = 1;
	private string towerName = "Cannon\n Tower";
	
	private int projSpeed = 100;
	
	private MathFunctions mathFunctions = new MathFunctions();
	
	public override int GetNextPowerCost(int powerLevel)
	{
		return (int)(Mathf.Pow(powerLevel, 2) * 100) + (powerLevel * 100);
	}
	
	public override int GetNextRangeCost(int rangeLevel)
	{
		return (int)(Mathf.Pow(rangeLevel, 2) * 100) + (rangeLevel * 100);
	}
	
	public override int GetNextSpeedCost(int speedLevel)
	{
		return (int)(Mathf.Pow(speedLevel, 2) * 100) + (speedLevel * 100);
	}
	
	public override int GetDamageValue(int powerLevel)
	{
		
		return (int)(mathFunctions.LinearFunction(1, 8.0f, 10, 60.0f, powerLevel));
	}
	
	public override float GetRangeValue(int rangeLevel)
	{
		return mathFunctions.LinearFunction(1, 15.0f, 10, 35.0f, rangeLevel);
	}
	
	public override float GetSpeedValue(int speedLevel)
	{
		return mathFunctions.LinearFunction(1, 2.0f, 10, 1.0f, speedLevel);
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
