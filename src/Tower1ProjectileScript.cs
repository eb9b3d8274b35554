using UnityEngine;

/// <summary>
/// A tower's shot: flies toward its target and deals the tower's damage on reaching it; it is lost
/// when the target is gone or when it is farther than the tower's range from the tower.
/// </summary>
public class Tower1ProjectileScript : MonoBehaviour {
	private GameObject myTower;
	private GameObject myTarget;
	private float myRange;
	private int myDamage;
	private int mySpeed;
	
	public void initialSetup(GameObject tower, GameObject target, float range, int damage, int speed)
	{
		myTower = tower;
		myTarget = target;
		myRange = range;
		myDamage = damage;
		mySpeed = speed;
	}
	
	// Update is called once per frame
	void Update () {
		if (!myTarget || Vector3.Distance(transform.position, myTower.transform.position) > myRange)
		{
			Destroy(gameObject);
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, myTarget.transform.position, mySpeed * Time.deltaTime);
		if (Vector3.Distance(transform.position, myTarget.transform.position) == 0)
		{
			myTarget.GetComponent<EnemyScript>().TakeDamage(myDamage);
			Destroy(gameObject);
		}
	}
}
