using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the game's state (level, lives, score, resources and the placed towers), sends the waves,
/// saves and loads the game and opens the Facebook dialogs. Every change shows on the HUD at once.
/// </summary>
public class GameControlerScript : MonoBehaviour {
	private int[] structurePrices = {100, 150};
	private int heartPackPrice = 250;
	private int heartPackLives = 5;
	private int newGameLives = 20;
	private int newGameResources = 500;
	
	private int enemiesPerWave = 4;
	private int enemyHealthPerLevel = 10;
	private float enemySpeed = 5.0f;
	private float spawnDelay = 1.0f;
	private int killScore = 10;
	private int killResources = 10;
	
	private int currentLevel;
	private int lives;
	private int score;
	private int resources;
	private Dictionary<int, GameObject> placedStructures = new Dictionary<int, GameObject>();
	
	public GameObject userInterface;
	private UserInterfaceScript userInterfaceAccess;
	public GameObject enemy;
	public Transform[] waypoints;
	
	private int enemiesToSend;
	private int enemiesLeft;
	private float nextSpawnTime;
	
	/// <summary>
	/// Loads the save, or a new game where there is none, before UserInterfaceScript.Start reads
	/// it; every saved tower is built again on the plane of its slot.
	/// </summary>
	void Awake () {
		userInterfaceAccess = userInterface.GetComponent<UserInterfaceScript>();
		currentLevel = PlayerPrefs.GetInt("level", 1);
		lives = PlayerPrefs.GetInt("lives", newGameLives);
		score = PlayerPrefs.GetInt("score", 0);
		resources = PlayerPrefs.GetInt("resources", newGameResources);
		foreach (Transform plane in userInterfaceAccess.placementPlanes)
		{
			int slot = int.Parse(plane.gameObject.name);
			if (PlayerPrefs.HasKey("tower" + slot))
			{
				GameObject prefab = userInterfaceAccess.structures[PlayerPrefs.GetInt("tower" + slot, 0)];
				GameObject tower = (GameObject)Instantiate(prefab, plane.position, prefab.transform.rotation);
				tower.GetComponent<TowerScript>().UpdateParams(PlayerPrefs.GetInt("power" + slot, 1), PlayerPrefs.GetInt("range" + slot, 1), PlayerPrefs.GetInt("speed" + slot, 1), plane.gameObject);
				SetNewStructure(slot, tower);
				plane.tag = "placementTaken";
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (enemiesToSend > 0 && Time.time >= nextSpawnTime)
		{
			GameObject newEnemy = (GameObject)Instantiate(enemy, waypoints[0].position, enemy.transform.rotation);
			newEnemy.GetComponent<EnemyScript>().Setup(this, waypoints, enemyHealthPerLevel * currentLevel, enemySpeed);
			enemiesToSend--;
			nextSpawnTime = Time.time + spawnDelay;
		}
	}
	
	public void StartWave()
	{
		enemiesToSend = enemiesPerWave + currentLevel;
		enemiesLeft = enemiesToSend;
		nextSpawnTime = Time.time;
	}
	
	public void EnemyKilled()
	{
		score += killScore;
		resources += killResources;
		EnemyGone();
	}
	
	public void EnemyThrough()
	{
		lives--;
		EnemyGone();
	}
	
	/// <summary>
	/// When the wave's last enemy is gone the level advances, the level buttons come back and the
	/// game is saved.
	/// </summary>
	private void EnemyGone()
	{
		enemiesLeft--;
		if (enemiesLeft == 0)
		{
			currentLevel++;
			userInterfaceAccess.EnableLevelMenu();
			SaveGame(true);
		}
		userInterfaceAccess.UpdateGUI();
	}
	
	/// <summary>
	/// Saves level, lives, score, resources and the type and levels of each placed tower under its
	/// slot; waveEnded is true at the end of a wave, and everything is saved either way.
	/// </summary>
	public void SaveGame(bool waveEnded)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("level", currentLevel);
		PlayerPrefs.SetInt("lives", lives);
		PlayerPrefs.SetInt("score", score);
		PlayerPrefs.SetInt("resources", resources);
		foreach (KeyValuePair<int, GameObject> structure in placedStructures)
		{
			TowerScript tower = structure.Value.GetComponent<TowerScript>();
			PlayerPrefs.SetInt("tower" + structure.Key, tower.GetTowerType());
			PlayerPrefs.SetInt("power" + structure.Key, tower.GetPower());
			PlayerPrefs.SetInt("range" + structure.Key, tower.GetRange());
			PlayerPrefs.SetInt("speed" + structure.Key, tower.GetSpeed());
		}
		PlayerPrefs.Save();
	}
	
	public void SetNewStructure(int slot, GameObject structure)
	{
		placedStructures[slot] = structure;
	}
	
	public void DestroyStructure(int slot)
	{
		placedStructures.Remove(slot);
	}
	
	public int GetStructurePrices(int index)
	{
		return structurePrices[index];
	}
	
	public bool CanBuyStructure(int index)
	{
		return resources >= structurePrices[index];
	}
	
	public int getHeartPackPrice()
	{
		return heartPackPrice;
	}
	
	public bool CanBuyHeartPack()
	{
		return resources >= heartPackPrice;
	}
	
	public void addLivesPack()
	{
		lives += heartPackLives;
		userInterfaceAccess.UpdateGUI();
	}
	
	public void subsResources(int amount)
	{
		resources -= amount;
		userInterfaceAccess.UpdateGUI();
	}
	
	public void addResources(int amount)
	{
		resources += amount;
		userInterfaceAccess.UpdateGUI();
	}
	
	/// <summary>
	/// Moves the level of the next wave up or down by direction, never below 1.
	/// </summary>
	public void updateCurrentLevel(int direction)
	{
		currentLevel = Mathf.Max(1, currentLevel + direction);
		userInterfaceAccess.UpdateGUI();
	}
	
	public int GetCurrentLevel()
	{
		return currentLevel;
	}
	
	public int GetLives()
	{
		return lives;
	}
	
	public int GetScore()
	{
		return score;
	}
	
	public int GetResources()
	{
		return resources;
	}
	
	public void CallAppRequestAsFriendSelector()
	{
		FB.AppRequest("Come and defend the towers with me!", FBDialogClosed);
	}
	
	public void CallFBFeed()
	{
		FB.Feed("I reached level " + currentLevel + " with a score of " + score + "!", FBDialogClosed);
	}
	
	private void FBDialogClosed(string result)
	{
		userInterfaceAccess.disableFBDialog();
	}
}
