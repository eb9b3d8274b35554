/*
 * Base behaviour for a turret tower. Subclasses supply level-based costs, damage, range, reload
 * time, name and type, and this class applies them and runs targeting and firing. Levels are set
 * by UpdateParams when a tower is placed, then raised one step at a time by the Upgrade methods,
 * which stop at 9. Trigger callbacks on the tower's sphere collider take the first Enemy-tagged
 * object in range as the target and drop it when it leaves. In each frame with a target, the
 * turret ball turns toward it, and once the reload timer has passed every muzzle spawns a
 * projectile.
 */
using UnityEngine;

public abstract class TowerScript : MonoBehaviour {
	/// <summary>
	/// Upgrade levels for power, range and fire speed. Each starts from UpdateParams and stops
	/// rising at 9.
	/// </summary>
	private int power;
	private int range;
	private int speed;
	public GameObject myProjectile;
	public GameObject muzzeEffect;
	public GameObject myTarget;
	public Transform[] muzzlePositions;
	public Transform turretBall;
	public GameObject rangeImage;
	public GameObject myPlane;
	
	/// <summary>
	/// Time.time thresholds: there is no shot before nextFireTime and no turning before
	/// nextMoveTime.
	/// </summary>
	private float nextFireTime;
	private float nextMoveTime;
	
	public float reloadTime;
	public float turnSpeed;
	public float firePauseTime;
	
	private float rangeRadius;
	private float damage;
	
	public abstract int GetNextPowerCost(int powerLevel);
	public abstract int GetProjectileSpeed();
	public abstract int GetNextRangeCost(int rangeLevel);
	public abstract int GetNextSpeedCost(int speedLevel);
	public abstract int GetDamageValue(int powerLevel);
	public abstract float GetRangeValue(int rangeLevel);
	public abstract float GetSpeedValue(int speedLevel);
	
	public abstract int GetTowerType();
	public abstract string GetName();
	
	// Use this for initialization
	void Start () {
		// These overwrite any inspector values. reloadTime is left alone because UpdateSpeed sets
		// it.
		turnSpeed = 50.0f;
		firePauseTime = 0.25f;
		nextFireTime = 0.0f;
		nextMoveTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		if (myTarget)
		{
			if (Time.time >= nextMoveTime && turretBall)
			{
				Quaternion targetRotation = Quaternion.LookRotation(myTarget.transform.position - turretBall.position);
				// Slerp's fraction is Time.deltaTime * turnSpeed, clamped to 1. At 60 fps that is
				// about 0.83, so the turret covers most of the remaining angle each frame.
				turretBall.rotation = Quaternion.Slerp(turretBall.rotation, targetRotation, Time.deltaTime * turnSpeed);
			}
			if (Time.time >= nextFireTime)
			{
				FireProjectile();
			}
		}

	}
	
	public void UpdateParams(int powerSetup, int rangeSetup, int fireSpeedSetup, GameObject plane)
	{
		UpdatePower(powerSetup);
		UpdateRange(rangeSetup);
		UpdateSpeed(fireSpeedSetup);
		myPlane = plane;
	}
	
	public int GetPower()
	{
		return power;
	}
	
	public void UpgradePower()
	{
		if (power < 9)
		{
			UpdatePower(power + 1);
		}
	}
	
	public int GetRange()
	{
		return range;
	}
	
	public void UpgradeRange()
	{
		if (range < 9)
		{
			UpdateRange(range + 1);
		}
	}
	
	public int GetSpeed()
	{
		return speed;
	}
	
	public void UpgradeSpeed()
	{
		if (speed < 9)
		{
			UpdateSpeed(speed + 1);
		}
	}
	
	public void EnablePlane()
	{
		myPlane.renderer.enabled = true;
		rangeImage.renderer.enabled = true;
	}
	
	public void DisablePlane()
	{
		myPlane.renderer.enabled = false;
		rangeImage.renderer.enabled = false;
	}
	
	public GameObject GetPlane()
	{
		return myPlane;
	}
	
	/// <summary>
	/// Type 0 is power, 1 is range and 2 is speed, and any other type costs 0. The cost is the
	/// price of raising the current level by one.
	/// </summary>
	public int GetNextUpgradeCost(int type)
	{
		if (type == 0)
		{
			return GetNextPowerCost(power);
		}
		else if (type == 1)
		{
			return GetNextRangeCost(range);
		}
		else if (type == 2)
		{
			return GetNextSpeedCost(speed);
		}
		
		return 0;
	}
	
	private void UpdatePower(int newPower)
	{
		power = newPower;
	}
	
	private void UpdateRange(int newRange)
	{
		range = newRange;
		rangeRadius = GetRangeValue(range);
		// The sphere collider radius is the detection range, so both it and the range image
		// (diameter 2 × radius) follow the range level.
		gameObject.GetComponent<SphereCollider>().radius = rangeRadius;
		rangeImage.transform.localScale = new Vector3(rangeRadius*2, 0.2f, rangeRadius*2);
	}
	
	private void UpdateSpeed(int newSpeed)
	{
		speed = newSpeed;
		reloadTime = GetSpeedValue(speed);
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if (!myTarget && other.gameObject.tag == "Enemy")
		{
			// A newly entered enemy is first shot after half a reload. OnTriggerStay retargets
			// without this delay.
			nextFireTime = Time.time + (reloadTime * 0.5f);
			myTarget = other.gameObject;
		}
	}
	
	private void OnTriggerStay(Collider other)
	{
		if (!myTarget && other.gameObject.tag == "Enemy")
		{
			myTarget = other.gameObject;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject == myTarget)
		{
			myTarget = null;
		}
	}
	
	private void FireProjectile()
	{
		nextFireTime = Time.time + reloadTime;
		nextMoveTime = Time.time + firePauseTime;
		foreach (Transform muzzle in muzzlePositions)
		{
			if (muzzeEffect)
			{
				Instantiate(muzzeEffect, muzzle.parent.position, muzzle.rotation);
			}
			GameObject proj = (GameObject)Instantiate(myProjectile, muzzle.position, muzzle.rotation);
			// The projectile prefab must carry Tower1ProjectileScript. Each shot is given this
			// tower, the target, the range radius, the damage for the current power and the
			// projectile speed.
			proj.GetComponent<Tower1ProjectileScript>().initialSetup(gameObject, myTarget, rangeRadius, GetDamageValue(power), GetProjectileSpeed());
			proj.transform.rotation = turretBall.transform.rotation;
		}
	}
	
	public void fired()
	{
		
	}
}
