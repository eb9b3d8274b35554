// The host's part, done here in the engine's place: builds the scene that the Unity scene holds,
// then reads commands from standard input (point X Z, click X Z, press NAME, hover on|off,
// wait SECONDS, close) and prints every shown label after each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the scene's two scripts for the tests to reach, and the message each button sends; Build
/// must run before Do or Screen, since both use these fields.
/// </summary>
public static class Program
{
	public static UserInterfaceScript ui;
	public static GameControlerScript game;
	/// <summary>
	/// Maps each button made by Button to the method name Press sends for it; its keys are also the
	/// only objects Press can find by name.
	/// </summary>
	private static Dictionary<GameObject, string> messages;

	static void Main()
	{
		// A missing prefs file starts a new game, since PlayerPrefs.Load then holds no keys.
		Build("PlayerPrefs.txt");
		Console.WriteLine(Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine(Do(line));
		}
	}

	/// <summary>Builds the scene, with the save kept in the prefs file, and runs its first frame.</summary>
	public static void Build(string prefs)
	{
		// Build can run again in one process, as the tests do to reload a save; every new
		// GameObject joins Engine.objects, so the old scene's objects, trigger pairs and clock
		// must be dropped first.
		Engine.Clear();
		// The prefs must be loaded before the first Engine.Step, where GameControlerScript.Awake
		// reads them.
		PlayerPrefs.Load(prefs);
		// Parks the pointer far from every plane (the nearest lies at x 0 with radius 5), so the
		// first frame's raycasts hit nothing.
		Input.mousePosition = new Vector3(-1000, -1000, 0);
		messages = new Dictionary<GameObject, string>();
		GameObject uiObject = new GameObject("User Interface");
		GameObject controller = new GameObject("Game Controller");
		ui = uiObject.AddComponent<UserInterfaceScript>();
		game = controller.AddComponent<GameControlerScript>();
		// Both links are set before the first frame because GameControlerScript.Awake reads
		// userInterface at once.
		ui.gameController = controller;
		game.userInterface = uiObject;

		ui.levelText = Label("Level", null);
		ui.livesText = Label("Lives", null);
		ui.scoreText = Label("Score", null);
		ui.resourcesText = Label("Resources", null);

		Button("Button Build", null, "ToggleBuildPanel");
		GameObject panel = new GameObject("Build Panel");
		ui.buildPanelTweener = panel.AddComponent<TweenPosition>();
		// The tween's to stays at zero, so playing it forward brings the panel from y -100 to y 0
		// within the tweener's 0.5 s.
		ui.buildPanelTweener.from = new Vector3(0, -100, 0);
		ui.buildPanelArrowTweener = Part("Build Arrow", panel, new Vector3()).AddComponent<TweenRotation>();
		ui.buildPanelArrowTweener.to = new Vector3(0, 0, 180);
		// Index 0 is the arrow tower and 1 the cannon, the same order as structures, the ghosts
		// and the controller's prices 100 and 150; both buttons send SetBuildChoice with
		// themselves as the argument.
		ui.buildButton = new[] { Button("tower1", panel, "SetBuildChoice"), Button("tower2", panel, "SetBuildChoice") };
		ui.buildButtonBG = Sprites(ui.buildButton);
		ui.buildButtonLabel = new[] { Label("Arrow Tower Price", ui.buildButton[0]), Label("Cannon Tower Price", ui.buildButton[1]) };

		ui.structureMenu = new GameObject("Structure Menu");
		ui.structureName = Label("Structure Name", ui.structureMenu);
		ui.structurePowerText = Label("Power", ui.structureMenu);
		ui.structureRangeText = Label("Range", ui.structureMenu);
		ui.structureSpeedText = Label("Speed", ui.structureMenu);
		// The order is power, range, speed, and the price labels below follow it.
		ui.upgradeButton = new[] { Button("Button Power Upgrade", ui.structureMenu, "UpgradeBought"), Button("Button Range Upgrade", ui.structureMenu, "UpgradeBought"), Button("Button Speed Upgrade", ui.structureMenu, "UpgradeBought") };
		ui.upgradeButtonBG = Sprites(ui.upgradeButton);
		ui.upgradeButtonLabel = new[] { Label("Power Price", ui.upgradeButton[0]), Label("Range Price", ui.upgradeButton[1]), Label("Speed Price", ui.upgradeButton[2]) };
		ui.sellPrice = Label("Sell Price", Button("Button Sell", ui.structureMenu, "SellTower"));

		Button("Button Settings", null, "EnableSettingsMenu");
		ui.settingsMenu = new GameObject("Settings Menu");
		ui.settingsBuyButton = new[] { Button("Button Buy Lives", ui.settingsMenu, "LivesBought") };
		ui.settingsBuyButtonBG = Sprites(ui.settingsBuyButton);
		ui.settingsBuyButtonLabel = new[] { Label("Heart Pack Price", ui.settingsBuyButton[0]) };
		Button("Button Invite", ui.settingsMenu, "InviteCall");
		Button("Button Share", ui.settingsMenu, "ShareCall");
		Button("Button Close", ui.settingsMenu, "DisableSettingsMenu");

		// These buttons carry no labels, so levelMenuButtonLabel is set to an empty array.
		ui.levelMenuButton = new[] { Button("Button Start", null, "StartLevel"), Button("Button Prev", null, "LevelSelect"), Button("Button Next", null, "LevelSelect") };
		ui.levelMenuButtonBG = Sprites(ui.levelMenuButton);
		ui.levelMenuButtonLabel = new UILabel[0];

		GameObject planes = new GameObject("Placement Planes");
		ui.placementPlanes = planes.transform;
		// Each mask is the single bit of a layer set below, planes on 8 and tower bodies on 9;
		// Physics.Raycast tests the bit at the object's layer.
		ui.placementLayerMask = 1 << 8;
		ui.buildingsLayerMask = 1 << 9;
		ui.hoverMat = new Material { name = "Hover" };
		// Four planes at x 0, 15, 30 and 45, each hit by a pointer within 5 units, so a click at
		// 15 0 lands on plane 1. GameControlerScript.Awake parses their names 0 to 3 as slot
		// numbers, which also name the save keys, so the names must stay integers. Plane 3 starts
		// closed.
		for (int i = 0; i < 4; i++)
		{
			GameObject plane = Part(i.ToString(), planes, new Vector3(15 * i, 0, 0));
			plane.AddComponent<SphereCollider>().radius = 5;
			plane.AddComponent<Renderer>().material = new Material { name = "Grass" };
			// The plane stays hidden until the build panel shows the planes.
			plane.renderer.enabled = false;
			plane.layer = 8;
			plane.tag = i < 3 ? "placementOpen" : "placementClosed";
		}

		GameObject projectile = Prefab("Projectile");
		projectile.AddComponent<Tower1ProjectileScript>();
		// One projectile prefab serves both towers; the arrow tower fires from one muzzle and the
		// cannon from two.
		ui.structures = new[] { Tower<TowerType0Script>("Arrow Tower", 1, projectile), Tower<TowerType1Script>("Cannon Tower", 2, projectile) };
		ui.HUDStructures = new[] { Prefab("Arrow Tower Ghost"), Prefab("Cannon Tower Ghost") };

		game.enemy = Prefab("Enemy");
		game.enemy.tag = "Enemy";
		// Its sphere of radius 1 takes part in Engine.Step's overlap checks with the towers'
		// spheres.
		game.enemy.AddComponent<SphereCollider>().radius = 1;
		game.enemy.AddComponent<EnemyScript>();
		// The path runs 160 units along z 10, so at the controller's speed of 5 an enemy needs 32
		// s to walk it.
		game.waypoints = new[] { Part("Path Start", null, new Vector3(-60, 0, 10)).transform, Part("Path End", null, new Vector3(100, 0, 10)).transform };
		// The first frame wakes every live behaviour; the prefabs are inactive, so only their
		// instantiated copies ever run.
		Engine.Step();
	}

	/// <summary>Runs one command, then as many frames as it takes (one at least), and returns the screen.</summary>
	public static string Do(string command)
	{
		string[] words = command.Split(' ');
		string said = "";
		int frames = 1;
		switch (words[0])
		{
			case "point":
			case "click":
				Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
				Input.buttonDown = words[0] == "click";
				break;
			case "press":
				// Substring(6) skips "press " and keeps the rest whole, so button names with
				// spaces work.
				said = Press(command.Substring(6));
				break;
			case "hover":
				ui.ButtonHover(words[1] == "on");
				break;
			case "wait":
				// Turns seconds into frames of deltaTime: wait 1 gives 50 frames at 0.02 s and
				// wait 14.5 gives 725; anything under half a frame still runs one.
				frames = Math.Max(1, (int)Math.Round(float.Parse(words[1]) / Time.deltaTime));
				break;
			case "close":
				// Closing calls the dialog's callback, through which the controller tells the
				// interface the dialog is gone.
				FB.Close();
				break;
			default:
				// An unknown command still runs a frame.
				said = "unknown command: " + command + "\n";
				break;
		}
		for (int i = 0; i < frames; i++)
		{
			Engine.Step();
		}
		return said + Screen();
	}

	/// <summary>Every shown label, as name: text.</summary>
	public static string Screen()
	{
		// Only live labels are listed, in creation order; newlines become spaces, so each label
		// keeps to one output line.
		return string.Join("\n", Engine.objects.Where(o => o.Live && o.GetComponent<UILabel>()).Select(o => o.name + ": " + o.GetComponent<UILabel>().text.Replace("\n", " ")));
	}

	/// <summary>As NGUI does, a press is taken only on a shown button whose collider is enabled.</summary>
	private static string Press(string name)
	{
		// Looks only among buttons made by Button; where two share a name, the first found is
		// used.
		GameObject button = messages.Keys.FirstOrDefault(b => b.name == name);
		if (button == null)
		{
			return "there is no " + name + "\n";
		}
		// Live fails when the button or any parent is inactive or being destroyed, so a button in
		// a closed menu counts as hidden.
		if (!button.Live || !button.collider.enabled)
		{
			return name + " is greyed out or hidden\n";
		}
		// The message goes to every behaviour on the User Interface object, with the pressed
		// button as its argument.
		ui.gameObject.SendMessage(messages[button], button);
		return "";
	}

	private static GameObject Part(string name, GameObject parent, Vector3 position)
	{
		GameObject part = new GameObject(name);
		// The parent is set before the position, so the given position is a world one.
		part.transform.parent = parent ? parent.transform : null;
		part.transform.position = position;
		return part;
	}

	private static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		// Inactive, so it neither runs nor is hit by raycasts; Instantiate returns active copies.
		prefab.active = false;
		return prefab;
	}

	private static GameObject Button(string name, GameObject parent, string message)
	{
		GameObject button = Part(name, parent, new Vector3());
		// A plain Collider rather than a SphereCollider, so buttons never take raycasts or trigger
		// messages; only its enabled flag matters, to Press.
		button.AddComponent<Collider>();
		button.AddComponent<UISlicedSprite>();
		messages[button] = message;
		return button;
	}

	private static UISlicedSprite[] Sprites(GameObject[] buttons)
	{
		return buttons.Select(b => b.GetComponent<UISlicedSprite>()).ToArray();
	}

	private static UILabel Label(string name, GameObject parent)
	{
		return Part(name, parent, new Vector3()).AddComponent<UILabel>();
	}

	/// <summary>A tower prefab: range sphere, turret with its muzzles, range image and a body on layer 9.</summary>
	private static GameObject Tower<T>(string name, int muzzles, GameObject projectile) where T : TowerScript, new()
	{
		GameObject tower = Prefab(name);
		// This root sphere is left at radius 0 here; the tests read the tower's range from it, as
		// the first SphereCollider.
		tower.AddComponent<SphereCollider>();
		T script = tower.AddComponent<T>();
		script.myProjectile = projectile;
		script.turretBall = Part("Turret", tower, new Vector3(0, 3, 0)).transform;
		// Muzzle i sits at world (i, 3, 1) under the turret, so muzzles lie one unit apart along
		// x.
		script.muzzlePositions = Enumerable.Range(0, muzzles).Select(i => Part("Muzzle", script.turretBall.gameObject, new Vector3(i, 3, 1)).transform).ToArray();
		script.rangeImage = Part("Range", tower, new Vector3());
		// The range image starts hidden; selecting the tower shows it.
		script.rangeImage.AddComponent<Renderer>().enabled = false;
		GameObject body = Part("Body", tower, new Vector3());
		// The body, with radius 3 on layer 9, is what buildingsLayerMask picks when a placed tower
		// is clicked.
		body.AddComponent<SphereCollider>().radius = 3;
		body.layer = 9;
		return tower;
	}
}
