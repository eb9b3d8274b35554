/*
 * Plays the example scene through Program.Do as a player would, then checks labels, objects and
 * the saved prefs file. The constructor deletes the prefs file and rebuilds the scene before each
 * test, so each test starts from a new game: level 1, 20 lives, score 0 and 500 resources. The
 * helpers search the static Engine.objects directly, and Count skips inactive objects, so it
 * counts shown ghosts and never the prefabs. TowerRuleTests checks the towers' stat curves on bare
 * objects without running a frame.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job played through the example's scene, as a player would, from a new game.</summary>
public class GameTests
{
	private static readonly string prefs = Path.Combine(Path.GetTempPath(), "tower-tests-prefs.txt");

	public GameTests()
	{
		File.Delete(prefs);
		Program.Build(prefs);
	}

	private static void Do(params string[] commands)
	{
		foreach (string command in commands) Program.Do(command);
	}

	/// <summary>
	/// Finds the first match by name over all objects, prefabs and hidden ones included.
	/// </summary>
	private static GameObject Find(string name) => Engine.objects.First(o => o.name == name);
	private static string Text(string label) => Find(label).GetComponent<UILabel>().text;
	private static int Count(string name) => Engine.objects.Count(o => o.name == name && o.active);
	/// <summary>
	/// A destroyed tower fails the bool check and is skipped, so a sold tower gives null.
	/// </summary>
	private static TowerScript Tower(string plane) => Engine.objects.Select(o => o.GetComponent<TowerScript>()).FirstOrDefault(t => t && t.GetPlane() == Find(plane));

	[Fact]
	public void BuildPanelShowsOpenPlanesAndClosesTheStructureMenu()
	{
		// Builds an arrow tower on plane 1, closes the panel, then clicks the tower to open its
		// menu.
		Do("press Button Build", "click 15 0", "press Button Build", "click 15 0");
		Assert.True(Find("Structure Menu").active);
		// wait 1 runs 50 frames, longer than the panel tween's 0.5 s, so the panel has reached y
		// 0.
		Do("press Button Build", "point 30 0", "wait 1");
		Assert.False(Find("Structure Menu").active);
		Assert.Equal(0, Find("Build Panel").transform.position.y);
		// Plane 3 is closed and stays hidden.
		Assert.Equal(new[] { true, true, true, false }, new[] { "0", "1", "2", "3" }.Select(p => Find(p).renderer.enabled));
		Assert.Equal(1, Count("Arrow Tower Ghost"));
		Do("press Button Build");
		Assert.DoesNotContain(new[] { "0", "1", "2" }, p => Find(p).renderer.enabled);
		Assert.Equal(0, Count("Arrow Tower Ghost"));
	}

	[Fact]
	public void BuildChoiceIsHighlightedAndBuilt()
	{
		Do("press Button Build", "press tower2", "point 15 0");
		Assert.Equal(0.9f, Find("tower2").GetComponent<UISlicedSprite>().color.g);
		Assert.Equal(1.0f, Find("tower1").GetComponent<UISlicedSprite>().color.r);
		Assert.Equal(1, Count("Cannon Tower Ghost"));
		Do("click 15 0");
		Assert.Equal(1, Tower("1").GetTowerType());
	}

	[Fact]
	public void HoverMarksThePlaneAndGhostsOnlyOpenOnes()
	{
		// Plane 3 at x 45 is closed: it takes the hover material but gets no ghost.
		Do("press Button Build", "point 45 0");
		Assert.Equal("Hover", Find("3").renderer.material.name);
		Assert.Equal(0, Count("Arrow Tower Ghost"));
		Do("point 15 0");
		Assert.Equal("Grass", Find("3").renderer.material.name);
		Assert.Equal("Hover", Find("1").renderer.material.name);
		Assert.Equal(15, Engine.objects.First(o => o.name == "Arrow Tower Ghost" && o.active).transform.position.x);
		// Screen y 100 maps to world z 100, far from every plane, so nothing is hovered.
		Do("point 100 100");
		Assert.Equal("Grass", Find("1").renderer.material.name);
		Assert.Equal(0, Count("Arrow Tower Ghost"));
	}

	[Fact]
	public void ClickOnAnOpenPlaneBuildsChargesAndSaves()
	{
		// With hover on, the click builds nothing.
		Do("press Button Build", "hover on", "click 15 0");
		Assert.Null(Tower("1"));
		Do("hover off", "click 15 0", "click 15 0");
		TowerScript tower = Tower("1");
		Assert.Equal(new[] { 1, 1, 1 }, new[] { tower.GetPower(), tower.GetRange(), tower.GetSpeed() });
		// That is 500 less the arrow tower's 100.
		Assert.Equal("400", Text("Resources"));
		Assert.Equal("placementTaken", Find("1").tag);
		// The key names the slot (plane 1) and the value the tower type (0, the arrow tower).
		Assert.Contains("tower1=0", File.ReadAllLines(prefs));
	}

	[Fact]
	public void SelectedTowerShowsItsMenuAndGreysWhatCannotBeBought()
	{
		// Three arrow towers on planes 0 to 2 leave 200; the last click selects the one on plane
		// 1.
		Do("press Button Build", "click 0 0", "click 15 0", "click 30 0", "press Button Build", "click 15 0");
		Assert.Equal("Arrow\n Tower", Text("Structure Name"));
		Assert.Equal("Power Level: 1\n    Upgrade", Text("Power"));
		Assert.Equal("$100", Text("Power Price"));
		// Half of the 100 spent on the tower.
		Assert.Equal("$50", Text("Sell Price"));
		Assert.True(Tower("1").rangeImage.renderer.enabled);
		Do("press Button Power Upgrade");
		// The power upgrade costs 100 at level 1 and 400 at level 2, which the 100 left cannot
		// pay, so its label greys to alpha 0.5 and Press reports the button greyed out.
		Assert.Equal("$400", Text("Power Price"));
		Assert.Equal(0.5f, Find("Power Price").GetComponent<UILabel>().color.a);
		Assert.StartsWith("Button Power Upgrade is greyed", Program.Do("press Button Power Upgrade"));
		Assert.Equal("100", Text("Resources"));
	}

	[Fact]
	public void UpgradesChargeTheCurrentLevelAndRaiseIt()
	{
		// The tower, the range upgrade and the speed upgrade cost 100 each, leaving 200 of 500.
		Do("press Button Build", "click 15 0", "press Button Build", "click 15 0", "press Button Range Upgrade", "press Button Speed Upgrade");
		TowerScript tower = Tower("1");
		Assert.Equal("200", Text("Resources"));
		// Range level 2 gives 23, as GetRangeValue(2) does in TowerRuleTests, and the range image
		// is scaled to twice that, 46.
		Assert.Equal(23, tower.GetComponent<SphereCollider>().radius);
		Assert.Equal(46, tower.rangeImage.transform.localScale.x);
		// Reload time falls in a straight line from 1.5 s at level 1 to 0.7 s at level 10, 0.8/9 a
		// level, so speed level 2 gives 1.5 - 0.8/9.
		Assert.Equal(1.5f - 0.8f / 9, tower.reloadTime, 4);
		Assert.Contains("range1=2", File.ReadAllLines(prefs));
	}

	[Fact]
	public void SellRefundsHalfOfAllSpentAndFreesThePlane()
	{
		Do("press Button Build", "click 15 0", "press Button Build", "click 15 0", "press Button Power Upgrade", "press Button Sell");
		// 500 - 100 for the tower - 100 for the upgrade leaves 300, plus half of the 200 spent
		// gives 400.
		Assert.Equal("400", Text("Resources"));
		Assert.Null(Tower("1"));
		Assert.Equal("placementOpen", Find("1").tag);
		Assert.False(Find("1").renderer.enabled);
		Assert.DoesNotContain("tower1=0", File.ReadAllLines(prefs));
	}

	[Fact]
	public void HeartPackIsBoughtFromTheSettingsMenuWhileAffordable()
	{
		// The buy button sits in the settings menu, which is hidden until it opens.
		Assert.StartsWith("Button Buy Lives is greyed out or hidden", Program.Do("press Button Buy Lives"));
		Do("press Button Settings", "press Button Buy Lives", "press Button Buy Lives");
		// Two packs of 5 lives at 250 each give 20 + 10 lives and spend all 500.
		Assert.Equal("30", Text("Lives"));
		Assert.Equal("0", Text("Resources"));
		Assert.StartsWith("Button Buy Lives is greyed", Program.Do("press Button Buy Lives"));
		Do("press Button Close");
		Assert.False(Find("Settings Menu").active);
	}

	[Fact]
	public void FacebookDialogBlocksTheMenuUntilClosed()
	{
		Do("press Button Settings", "press Button Invite");
		Assert.StartsWith("Invite", FB.dialog);
		// Next raises the level to 2, which the share text then shows.
		Do("close", "press Button Next", "press Button Share");
		Assert.Equal("Share: I reached level 2 with a score of 0!", FB.dialog);
		// While the share dialog is open the purchase has no effect; once the dialog is closed it
		// adds 5 lives.
		Do("press Button Buy Lives");
		Assert.Equal("20", Text("Lives"));
		Do("close", "press Button Buy Lives");
		Assert.Equal("25", Text("Lives"));
	}

	[Fact]
	public void LevelSelectNeverGoesBelowOne()
	{
		Do("press Button Next");
		Assert.Equal("Level 2", Text("Level"));
		// The second Prev would give 0, and the level stays at 1.
		Do("press Button Prev", "press Button Prev");
		Assert.Equal("Level 1", Text("Level"));
	}

	[Fact]
	public void WaveWithoutTowersCostsALifeAnEnemyThenAdvancesTheLevel()
	{
		Do("press Button Start");
		Assert.False(Find("Button Next").collider.enabled);
		// Level 1 sends 5 enemies (4 + level), 1 s apart; each walks the 160 units in 32 s, so the
		// last is through by about 36 s, and each costs a life: 20 - 5 = 15.
		Do("wait 40");
		Assert.Equal("15", Text("Lives"));
		Assert.Equal("Level 2", Text("Level"));
		Assert.True(Find("Button Start").collider.enabled);
		Assert.Contains("level=2", File.ReadAllLines(prefs));
	}

	[Fact]
	public void TowerTurnsToItsTargetAndItsKillsPay()
	{
		// At 12 s the first enemy has walked about 60 units, to near x 0 at z 10, within the arrow
		// tower's range 20 of plane 1 at x 15.
		Do("press Button Build", "click 15 0", "press Button Build", "press Button Start", "wait 12");
		TowerScript tower = Tower("1");
		Vector3 aim = tower.myTarget.transform.position - tower.turretBall.position;
		// Measures the distance between the turret's look direction and the aim vector; within 2
		// means the turret is on target.
		Assert.InRange(Vector3.Distance(tower.turretBall.rotation.forward, aim), 0, 2);
		// A frame of half the turn's length turns the turret half way, however long the game has run.
		tower.turretBall.rotation = Quaternion.LookRotation(new Vector3(aim.x + 20, aim.y, aim.z));
		Time.deltaTime = 0.01f;
		Engine.Step();
		// deltaTime is set back so that later waits count frames of 0.02 s again.
		Time.deltaTime = 0.02f;
		aim = tower.myTarget.transform.position - tower.turretBall.position;
		Assert.InRange(Vector3.Distance(tower.turretBall.rotation.forward, aim), 9, 11);
		Do("wait 30");
		int score = int.Parse(Text("Score"));
		Assert.True(score > 0);
		// Each kill adds 10 score and 10 resources, so resources are 400 plus the score. Each of
		// the 5 enemies either dies or costs a life, so lives are 15 plus the kills, score / 10.
		Assert.Equal(400 + score, int.Parse(Text("Resources")));
		Assert.Equal(15 + score / 10, int.Parse(Text("Lives")));
	}

	[Fact]
	public void TwoMuzzlesDealTheDamageTwiceAShot()
	{
		// A cannon shot of 8 a muzzle kills a level 1 enemy of 10 only with both muzzles.
		Do("press Button Build", "press tower2", "click 15 0", "press Button Build", "press Button Start", "wait 14.5");
		Assert.Equal("10", Text("Score"));
	}

	[Fact]
	public void SaveIsRestoredInANewScene()
	{
		Assert.Equal(new[] { "Level 1", "20", "0", "500" }, new[] { "Level", "Lives", "Score", "Resources" }.Select(Text));
		// The tower, a speed upgrade and a heart pack cost 100, 100 and 250, leaving 50 of 500 and
		// giving 25 lives.
		Do("press Button Build", "click 15 0", "press Button Build", "click 15 0", "press Button Speed Upgrade", "press Button Settings", "press Button Buy Lives");
		// Rebuilding from the same prefs file makes a fresh scene that loads the save instead of a
		// new game.
		Program.Build(prefs);
		Assert.Equal(new[] { "Level 1", "25", "0", "50" }, new[] { "Level", "Lives", "Score", "Resources" }.Select(Text));
		Assert.Equal(new[] { 1, 1, 2 }, new[] { Tower("1").GetPower(), Tower("1").GetRange(), Tower("1").GetSpeed() });
		// The tower is rebuilt at its plane's position: plane 1, at x 15.
		Assert.Equal(new Vector3(15, 0, 0), Tower("1").transform.position);
		Assert.Equal("placementTaken", Find("1").tag);
	}

	[Fact]
	public void HudShowsPricesAndGreysWhatCannotBeBuilt()
	{
		Assert.Equal(new[] { "100", "150" }, new[] { "Arrow Tower Price", "Cannon Tower Price" }.Select(Text));
		// Two heart packs spend all 500, so even the 100 arrow tower cannot be bought, and
		// clicking plane 0 builds nothing.
		Do("press Button Settings", "press Button Buy Lives", "press Button Buy Lives", "press Button Close", "press Button Build", "click 0 0");
		Assert.False(Find("tower1").collider.enabled);
		Assert.Equal(0.5f, Find("Arrow Tower Price").GetComponent<UILabel>().color.a);
		Assert.Null(Tower("0"));
		Assert.Equal("0", Text("Resources"));
	}

	[Fact]
	public void LevelsStopAtNineAndTheMenuShowsMax()
	{
		Do("press Button Build", "click 15 0", "press Button Build");
		TowerScript tower = Tower("1");
		// Upgrades called straight on the script cost nothing; ten calls from level 1 stop at 9.
		for (int i = 0; i < 10; i++) tower.UpgradePower();
		// Clicking the tower reopens its menu, so the labels show the new level.
		Do("click 15 0");
		Assert.Equal(9, tower.GetPower());
		Assert.Equal("Power Level: \n     MAX", Text("Power"));
		Assert.False(Find("Button Power Upgrade").active);
	}
}

/// <summary>The towers' rules that the jobs rest on.</summary>
public class TowerRuleTests
{
	[Fact]
	public void CurvesGiveTheValuesTheirCommentsGive()
	{
		// These objects join the static scene, but no frame runs, so the curves are read without
		// Awake or Start being called.
		TowerScript arrow = new GameObject("arrow").AddComponent<TowerType0Script>();
		TowerScript cannon = new GameObject("cannon").AddComponent<TowerType1Script>();
		// Gives each upgrade's next cost at level 3: 900 for every arrow stat and 1200 for every
		// cannon stat.
		Assert.Equal(new[] { 900, 900, 900, 1200, 1200, 1200 }, new[] { arrow.GetNextPowerCost(3), arrow.GetNextRangeCost(3), arrow.GetNextSpeedCost(3), cannon.GetNextPowerCost(3), cannon.GetNextRangeCost(3), cannon.GetNextSpeedCost(3) });
		Assert.Equal(new[] { 4, 50, 8, 60 }, new[] { arrow.GetDamageValue(1), arrow.GetDamageValue(10), cannon.GetDamageValue(1), cannon.GetDamageValue(10) });
		Assert.Equal(new[] { 20f, 23f, 50f, 15f, 35f }, new[] { arrow.GetRangeValue(1), arrow.GetRangeValue(2), arrow.GetRangeValue(10), cannon.GetRangeValue(1), cannon.GetRangeValue(10) });
		Assert.Equal(new[] { 1.5f, 0.7f, 2.0f, 1.0f }, new[] { arrow.GetSpeedValue(1), arrow.GetSpeedValue(10), cannon.GetSpeedValue(1), cannon.GetSpeedValue(10) });
	}
}
