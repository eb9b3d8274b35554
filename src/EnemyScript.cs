using UnityEngine;

/// <summary>
/// Walks the path's waypoints; tells the controller when it is killed or gets through, then goes.
/// </summary>
public class EnemyScript : MonoBehaviour {
	private GameControlerScript gameAccess;
	private Transform[] path;
	private int nextWaypoint;
	private int health;
	private float speed;
	
	public void Setup(GameControlerScript controller, Transform[] waypoints, int startHealth, float walkSpeed)
	{
		gameAccess = controller;
		path = waypoints;
		health = startHealth;
		speed = walkSpeed;
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, path[nextWaypoint].position, speed * Time.deltaTime);
		if (Vector3.Distance(transform.position, path[nextWaypoint].position) == 0 && ++nextWaypoint == path.Length)
		{
			// No health is left to take, so a shot landing in this same frame counts no kill.
			health = 0;
			gameAccess.EnemyThrough();
			Destroy(gameObject);
		}
	}
	
	public void TakeDamage(int damage)
	{
		if (health > 0)
		{
			health -= damage;
			if (health <= 0)
			{
				gameAccess.EnemyKilled();
				Destroy(gameObject);
			}
		}
	}
}
