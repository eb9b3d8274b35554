/*
 * Drives the game HUD and the player's mouse interaction with the board, reading and changing game
 * state through the GameControlerScript on gameController. Each frame, Update casts a ray from the
 * cursor. While the build panel is open, it highlights the placement plane under the cursor,
 * previews the chosen tower on open spots and buys one on click; otherwise, a click on a building
 * opens that building's upgrade and sell menu. Button handlers receive the clicked button's
 * GameObject and mostly branch on its name. Most of them do nothing while FBDialogActive is set,
 * which lasts from an invite or share call until disableFBDialog. UpdateGUI refreshes the labels
 * and rechecks which buttons are affordable after each purchase.
 */
using UnityEngine;

public class UserInterfaceScript : MonoBehaviour {
	public TweenPosition buildPanelTweener;
	public TweenRotation buildPanelArrowTweener;
	private bool buildPanelOpen;
	public GameObject[] buildButton;
	public UISlicedSprite[] buildButtonBG;
	public UILabel[] buildButtonLabel;
	/// <summary>
	/// Index into structures, HUDStructures, buildButton and the price list for the tower type
	/// chosen to build.
	/// </summary>
	private int structureIndex;
	public LayerMask placementLayerMask;
	public Transform placementPlanes;
	
	/// <summary>
	/// Background tints: onColor marks the selected build button and offColor marks the others.
	/// </summary>
	private Color onColor = new Color(0.19f, 0.9f, 0.19f, 1.0f);
	private Color offColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	
	public Material hoverMat;
	/// <summary>
	/// The placement plane under the cursor and its own material, kept so the hoverMat highlight
	/// can be undone.
	/// </summary>
	private Material originalMat;
	private GameObject lastHitObj;
	
	public LayerMask buildingsLayerMask;
	
	public GameObject[] structures;
	public GameObject[] HUDStructures;
	/// <summary>
	/// Preview copy of the selected tower, shown over the hovered open plane.
	/// </summary>
	private GameObject lastTowerHUDObj;
	
	public GameObject structureMenu;
	public UILabel structureName;
	public GameObject[] upgradeButton;
	public UISlicedSprite[] upgradeButtonBG;
	public UILabel[] upgradeButtonLabel;
	public UILabel structurePowerText;
	public UILabel structureSpeedText;
	public UILabel structureRangeText;
	public UILabel sellPrice;
	
	/// <summary>
	/// Tower whose menu is open. Its placement plane and range image stay visible until it is
	/// deselected.
	/// </summary>
	private GameObject currentSelectedStructure;
	
	public GameObject[] levelMenuButton;
	public UISlicedSprite[] levelMenuButtonBG;
	public UILabel[] levelMenuButtonLabel;

	public GameObject settingsMenu;
	public GameObject[] settingsBuyButton;
	public UISlicedSprite[] settingsBuyButtonBG;
	public UILabel[] settingsBuyButtonLabel;
	
	public GameObject gameController;
	private GameControlerScript gameAccess;
	
	/// <summary>
	/// btnHover is true while the pointer is over a UI button, so clicks on the menu are not also
	/// treated as clicks in the world.
	/// </summary>
	private bool btnHover;
	/// <summary>
	/// Set while an invite or share dialog is open, and cleared only by disableFBDialog.
	/// </summary>
	private bool FBDialogActive;
	
	public UILabel levelText;
	public UILabel livesText;
	public UILabel scoreText;
	public UILabel resourcesText;
	// Use this for initialization
	void Start () {
		gameAccess = gameController.GetComponent<GameControlerScript>();
		buildPanelTweener.Play(false);
		buildPanelArrowTweener.Play(false);
		buildPanelOpen = false;
		btnHover = false;
		FBDialogActive = false;
		for (int i = 0; i < buildButtonLabel.Length; i++)
		{
			// Build button labels show each tower's price, indexed the same way as structures.
			buildButtonLabel[i].text = "" + gameAccess.GetStructurePrices(i);
		}
		DisableStructureMenu();
		DisableSettingsMenu();
		UpdateGUI();
		structureIndex = 0;
		settingsBuyButtonLabel[0].text = "$" + gameAccess.getHeartPackPrice();
	}
	
	// Update is called once per frame
	void Update () {
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		
		//PLACEMENT PANEL IS OPEN THIS IS FOR PLACEMENT OF STRUCTURES AND UI NOTIFICATION FOR OPEN SPOTS
		if (buildPanelOpen && !btnHover)
		{
			if (Physics.Raycast(ray,out hit,1000.0f, placementLayerMask))
			{
				if (lastHitObj)
				{
					// The material must be restored before it is read again. Otherwise, when the
					// same plane is hit on the next frame, originalMat would capture hoverMat and
					// the highlight would never go away. The preview is destroyed and recreated
					// every frame.
					lastHitObj.renderer.material = originalMat;
					if (lastTowerHUDObj)
					{
						Destroy(lastTowerHUDObj);
					}
				}
				
				lastHitObj = hit.collider.gameObject;
				originalMat = lastHitObj.renderer.material;
				lastHitObj.renderer.material = hoverMat;
				
				// The preview appears only on free spots, and only when UpdateGUI left the build
				// button's collider enabled, meaning the tower is affordable.
				if (lastHitObj.tag == "placementOpen" && buildButton[structureIndex].collider.enabled)
				{
					lastTowerHUDObj = (GameObject)Instantiate(HUDStructures[structureIndex], lastHitObj.transform.position, HUDStructures[structureIndex].transform.rotation);
				}
			}
			else
			{
				if (lastHitObj)
				{
					lastHitObj.renderer.material = originalMat;
					if (lastTowerHUDObj)
					{
						Destroy(lastTowerHUDObj);
					}
					lastTowerHUDObj = null;
					lastHitObj = null;
				}
			}
			
			if (Input.GetMouseButtonDown(0) && lastHitObj && gameAccess.CanBuyStructure(structureIndex) && lastHitObj.tag == "placementOpen")
			{
				GameObject newTower = (GameObject) Instantiate(structures[structureIndex], lastHitObj.transform.position, structures[structureIndex].transform.rotation);
				newTower.transform.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);
				// New towers start at level 1 in every stat and keep their plane for selling and
				// for showing the range.
				newTower.GetComponent<TowerScript>().UpdateParams(1, 1, 1, lastHitObj);
				// The plane's name must parse as an integer slot index, or int.Parse throws.
				gameAccess.SetNewStructure(int.Parse(lastHitObj.name), newTower);
				gameAccess.subsResources(gameAccess.GetStructurePrices(structureIndex));
				// Tagging the plane as taken stops further previews and purchases on it until
				// SellTower reopens it.
				lastHitObj.tag = "placementTaken";
				gameAccess.SaveGame(false);
			}
		}
		else if (Input.GetMouseButtonDown(0) && !btnHover && Physics.Raycast(ray,out hit,1000.0f, buildingsLayerMask))
		{
			GameObject found = hit.collider.gameObject;
			// The menu opens for the hit collider's parent, which must carry the TowerScript.
			EnableStructureMenu(found.transform.parent.gameObject);
		}
	}
	
	private void ToggleBuildPanel()
	{
		if (!FBDialogActive)
		{
			// Closing hides every placement plane and removes both the preview and the hover
			// material.
			if (buildPanelOpen)
			{
				foreach (Transform plane in placementPlanes)
				{
					plane.gameObject.renderer.enabled = false;
				}
				if (lastTowerHUDObj)
				{
					Destroy(lastTowerHUDObj);
				}
				if (lastHitObj)
				{
					lastHitObj.renderer.material = originalMat;
				}
				buildPanelTweener.Play(false);
				buildPanelArrowTweener.Play(false);
				buildPanelOpen = false;
			}
			else
			{
				// Opening closes the tower menu and shows every plane not tagged placementClosed.
				DisableStructureMenu();
				foreach (Transform plane in placementPlanes)
				{
					if(plane.tag != "placementClosed")
					{
						plane.gameObject.renderer.enabled = true;
					}
				}
				buildPanelTweener.Play(true);
				buildPanelArrowTweener.Play(true);
				buildPanelOpen = true;
			}
		}
	}
	
	private void enableButton(int index, GameObject[] btn, UISlicedSprite[] btnBG, UILabel[] btnLabel, bool selectable)
	{
		// Selectable buttons (the build buttons) get a green label, plus the onColor background
		// when their index is the chosen structure. In this branch btnLabel is indexed without a
		// check, so its array must cover every button.
		if (selectable)
		{
			btnLabel[index].color = Color.green;
			if (structureIndex != index)
			{
				btnBG[index].color = offColor;
			}
			else
			{
				btnBG[index].color = onColor;
			}
		}
		else
		{
			// Label arrays may be shorter than button arrays; buttons past the end of the label
			// array simply get no label colour.
			if (index < btnLabel.Length)
			{
				btnLabel[index].color = new Color(0.55f,0.56f,0.94f);
			}
			btnBG[index].color = offColor;
		}
		btn[index].collider.enabled = true;
	}
	
	private void disableButton(int index, GameObject[] btn, UISlicedSprite[] btnBG, UILabel[] btnLabel)
	{
		if (index < btnLabel.Length)
		{
			btnLabel[index].color = new Color(1.0f,0,0,0.5f);
		}
		btnBG[index].color = new Color(0.5f,0.5f,0.5f,0.5f);
		// Turning off the collider stops clicks. Update also reads the collider state to decide
		// whether to show a build preview.
		btn[index].collider.enabled = false;
	}
	
	private void SetBuildChoice(GameObject btnObj)
	{
		if (!FBDialogActive)
		{
			string btnName = btnObj.name;
			// Only tower1 and tower2 map to indices; any other name keeps the current choice.
			// UpdateGUI then recolours the build buttons.
			if (btnName == "tower1")
			{
				structureIndex = 0;
			}
			else if (btnName == "tower2")
			{
				structureIndex = 1;
			}
			UpdateGUI();
		}
	}
	
	private void UpgradeBought(GameObject btnObj)
	{
		if (!FBDialogActive)
		{
			string btnName = btnObj.name;
			if (currentSelectedStructure)
			{
				TowerScript selectedStructure = currentSelectedStructure.GetComponent<TowerScript>();
				if (btnName == "Button Power Upgrade")
				{
					// Each upgrade cost is read before upgrading, so it is the price for the
					// current level; an arrow tower at power 3 pays 900 to reach 4.
					gameAccess.subsResources(selectedStructure.GetNextUpgradeCost(0));
					selectedStructure.UpgradePower();
				}
				else if (btnName == "Button Range Upgrade")
				{
					gameAccess.subsResources(selectedStructure.GetNextUpgradeCost(1));
					selectedStructure.UpgradeRange();
				}
				else if (btnName == "Button Speed Upgrade")
				{
					gameAccess.subsResources(selectedStructure.GetNextUpgradeCost(2));
					selectedStructure.UpgradeSpeed();
				}
			}
			// UpdateGUI also reopens the tower menu, which refreshes its levels and costs.
			UpdateGUI();
			gameAccess.SaveGame(false);
		}
	}
	
	private void LivesBought(GameObject btnObj)
	{
		if (!FBDialogActive)
		{
			gameAccess.subsResources(gameAccess.getHeartPackPrice());
			gameAccess.addLivesPack();
			UpdateGUI();
			gameAccess.SaveGame(false);
		}
	}
	
	private void InviteCall(GameObject btnObj)
	{
		if (!FBDialogActive)
		{
			// The flag blocks the other handlers until disableFBDialog is called.
			FBDialogActive = true;
			gameAccess.CallAppRequestAsFriendSelector();
		}
	}
	
	private void ShareCall(GameObject btnObj)
	{
		if (!FBDialogActive)
		{
			FBDialogActive = true;
			gameAccess.CallFBFeed();
		}
	}
	
	private void DisableSettingsMenu()
	{
		if (settingsMenu.active == true)
		{
			// btnHover is reset so clicks in the world work again once the menu is gone.
			btnHover = false;
			settingsMenu.SetActive(false);
		}
	}
	
	private void EnableSettingsMenu()
	{
		DisableStructureMenu();
		settingsMenu.SetActive(true);
	}
	
	private void DisableStructureMenu()
	{
		if (structureMenu.active == true)
		{
			btnHover = false;
			DisableSelectedPlane();
			structureMenu.SetActive(false);
		}
	}
	
	private void EnableStructureMenu(GameObject structureSelected)
	{
		DisableSettingsMenu();
		// Hides the previously selected tower's plane and range image before showing this one.
		DisableSelectedPlane();
		currentSelectedStructure = structureSelected;
		structureMenu.SetActive(true);
		TowerScript structureAccess = structureSelected.GetComponent<TowerScript>();
		structureAccess.EnablePlane();
		structureName.text = structureAccess.GetName();
		// Selling refunds half of the total spent, truncated.
		sellPrice.text = "$" + (int)(GetStructureTotalCost(structureAccess) * 0.5f);
		for (int i = 0;i < upgradeButton.Length; i++)
		{
			upgradeButton[i].SetActive(true);
			string levelValue = getLevelValue(i, structureAccess);
			// Loop index i is both the upgrade type (0 power, 1 range, 2 speed) and the button
			// index.
			if (levelValue != "max")
			{
				int cost = structureAccess.GetNextUpgradeCost(i);
				upgradeButtonLabel[i].text = "$" + cost;
				// Affordable upgrades get a clickable, non-selectable button; the others are
				// greyed out.
				if (gameAccess.GetResources() >= cost)
				{
					enableButton(i, upgradeButton, upgradeButtonBG, upgradeButtonLabel, false);
				}
				else
				{
					disableButton(i, upgradeButton, upgradeButtonBG, upgradeButtonLabel);
				}
				levelValue += "\n    Upgrade";
			}
			else
			{
				// At level 9 the upgrade button is hidden and the label shows MAX.
				upgradeButton[i].SetActive(false);
				levelValue = "\n     MAX";
			}
			if (i == 0)
			{
				structurePowerText.text = "Power Level: " + levelValue;
			}
			
			else  if (i == 1)
			{
				structureRangeText.text = "Range Level: " + levelValue;
			}
			
			else if (i == 2)
			{
				structureSpeedText.text = "Speed Level: " + levelValue;
			}
		}
	}
	
	private void DisableSelectedPlane()
	{
		if (currentSelectedStructure)
		{
			TowerScript structureAccess = currentSelectedStructure.GetComponent<TowerScript>();
			structureAccess.DisablePlane();
			currentSelectedStructure = null;
		}
	}
	
	private string getLevelValue(int type, TowerScript structureAccess)
	{
		int value = 0;
		if (type == 0)
		{
			value = structureAccess.GetPower();
		}
		else if (type == 1)
		{
			value = structureAccess.GetRange();
		}
		else if (type == 2)
		{
			value = structureAccess.GetSpeed();
		}
		
		string valueString;
		
		// The value 9 matches the cap in TowerScript's Upgrade methods.
		if (value >= 9)
		{
			valueString = "max";
		}
		else
		{
			valueString = value.ToString();
		}
		
		return valueString;
	}
	
	private int GetStructureTotalCost(TowerScript structureAccess)
	{
		int total = gameAccess.GetStructurePrices(structureAccess.GetTowerType());
		// Adds the cost paid for each step from level 1 up to the current level. Example: an arrow
		// tower with price P at power 3, range 1 and speed 1 totals P + 100 + 400, since the range
		// and speed loops add nothing.
		for (int i = 1; i < structureAccess.GetPower(); i++)
		{
			total += structureAccess.GetNextPowerCost(i);
		}
		for (int i = 1; i < structureAccess.GetRange(); i++)
		{
			total += structureAccess.GetNextRangeCost(i);
		}
		for (int i = 1; i < structureAccess.GetSpeed(); i++)
		{
			total += structureAccess.GetNextSpeedCost(i);
		}
		return total;
	}
	
	private void SellTower()
	{
		if (!FBDialogActive)
		{
			TowerScript structureAccess = currentSelectedStructure.GetComponent<TowerScript>();
			GameObject plane = structureAccess.GetPlane();
			// The plane's numeric name identifies which slot to clear in the game controller.
			gameAccess.DestroyStructure(int.Parse(plane.name));
			// Reopening the plane lets a new tower be built there.
			plane.tag = "placementOpen";
			gameAccess.addResources((int)(GetStructureTotalCost(structureAccess) * 0.5f));
			Destroy(currentSelectedStructure);
			DisableStructureMenu();
			gameAccess.SaveGame(false);
		}
	}
	
	private void StartLevel(GameObject btnObj)
	{
		if (!FBDialogActive)
		{
			// Level buttons stay disabled until EnableLevelMenu is called.
			DisableLevelMenu();
			gameAccess.StartWave();
		}
	}
	
	private void LevelSelect(GameObject btnObj)
	{
		string btnName = btnObj.name;
		int direction;
		if (btnName == "Button Next")
		{
			// Button Next steps the level forward; any other button name steps back.
			direction = 1;
		}
		else
		{
			direction = -1;
		}
		gameAccess.updateCurrentLevel(direction);
	}
	
	public void UpdateGUI()
	{
		levelText.text = "Level " + gameAccess.GetCurrentLevel();
		livesText.text = "" + gameAccess.GetLives();
		scoreText.text = "" + gameAccess.GetScore();
		resourcesText.text = "" + gameAccess.GetResources();
		// Build buttons are enabled only for structures the player can buy now.
		for (int i = 0; i < structures.Length; i++)
		{
			if (gameAccess.CanBuyStructure(i))
			{
				enableButton(i, buildButton, buildButtonBG, buildButtonLabel, true);
			}
			else
			{
				disableButton(i, buildButton, buildButtonBG, buildButtonLabel);
			}
		}
		if (currentSelectedStructure)
		{
			// Re-running EnableStructureMenu refreshes the open menu's levels, costs and sell
			// price.
			EnableStructureMenu(currentSelectedStructure);
		}
		for (int i = 0; i < settingsBuyButton.Length; i++)
		{
			// All settings buy buttons share one affordability check for the heart pack.
			if (gameAccess.CanBuyHeartPack())
			{
				enableButton(i, settingsBuyButton, settingsBuyButtonBG, settingsBuyButtonLabel, false);
			}
			else
			{
				disableButton(i, settingsBuyButton, settingsBuyButtonBG, settingsBuyButtonLabel);
			}
		}
	}
	
	public void DisableLevelMenu()
	{
		for (int i = 0; i < levelMenuButton.Length; i++)
		{
			disableButton(i, levelMenuButton, levelMenuButtonBG, levelMenuButtonLabel);
		}
	}
	
	public void EnableLevelMenu()
	{
		for (int i = 0; i < levelMenuButton.Length; i++)
		{
			enableButton(i, levelMenuButton, levelMenuButtonBG, levelMenuButtonLabel, false);
		}
	}
	
	public void ButtonHover(bool on)
	{
		// Update ignores world clicks and placement hovering while this is true.
		btnHover = on;
	}
	public void disableFBDialog()
	{
		FBDialogActive = false;
	}
}
