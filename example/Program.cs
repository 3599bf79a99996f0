// The engine's part: builds the scene, starts it and plays one short session through each job.
using System;
using System.Linq;
using TMPro;
using UnityEngine;

var s = Scene.Build(Application.persistentDataPath);
// Scene.Start runs this setup after the scene is activated and before the first frame, so
// LevelMap.Start opens level buttons and checks buildings against these values.
s.Start(p =>
{
	// A second run goes on from what the first one saved.
	if (p.last_open_level > 0)
		return;
	// With last_open_level 2, LevelButton.Initialize opens buttons 1 and 2. Base CheckState moves
	// a building at state 0 to Shown when its LevelToActivate is 1 or 2.
	p.last_open_level = p.current_level = 2;
	p["Wood"] = 30;
	p["Gem"] = 5;
	p["Coins"] = 150;
	p.WorldNotificationCounters[NotificationCounterNames.CollectionsChest] = 1;
	// Scene gives the mine the collection value "Sea", so this New card belongs to the group
	// unlocked on the next line.
	p.collectionItems["Mine"] = new CollectionItemData { State = CollectionItemCardState.New };
	p.collectionGroups["Sea"] = new CollectionChestGroupData { State = CollectionGroupState.Unlocked };
});
// Show reads this variable, so Show is called only from this point on.
var profile = ProfileAssistant.main.RealLocalProfile;
Show("Map started");
Host.Wait(1f);
Show("Map events played; station sign " + s.Station.Sign.transform.Find("SignImage").GetComponent<SpriteRenderer>().sprite);

Host.Click(s.Station.gameObject);
Show($"Air station clicked: FirstTraveling {profile.FirstTraveling}, sign shown {s.Station.Sign.gameObject.activeSelf}, achievements {string.Join(" ", profile.achievements)}");
Host.Wait(2f);
Show("Award popup: " + string.Join(" | ", Texts(Scene.Page<AirStationAwardPopup>("Award_AirStation"))));
Host.Click(s.Station.gameObject);
Show("Air station clicked again");
UIAssistant.main.ShowPage("MapPage");

// The mine's level indexes Prices, which has three entries, so the upgrade runs only below level
// 3. A resumed run at level 3 skips this step. From level 1 an upgrade costs Prices[1] = 100 of
// the 150 coins granted above.
if (s.Mine.UpgradeLevel < 3)
{
	Host.Click(s.Mine.gameObject);
	var popup = Scene.Page<UpgradeMinePopup>("UpgradeMine");
	// Single throws unless exactly one active SpriteRenderer is under the popup, out of the six
	// Level1 and Level2 images.
	Show($"Mine clicked: {string.Join(" ", Texts(popup))}, image {popup.GetComponentsInChildren<SpriteRenderer>(false).Single().name}");
	Host.Frame();
	popup.UpgradeMine();
	Show($"Mine upgrade: level {s.Mine.UpgradeLevel}");
	UIAssistant.main.ShowPage("MapPage");
}

Host.Click(s.Quest.gameObject);
Show("Quest building clicked: cloud " + s.Quest.transform.Find("Cloud").gameObject.activeSelf);
// The cloud's ShowTime is 2 seconds, so waiting 2.1 seconds passes the moment it reports itself
// hidden.
Host.Wait(2.1f);
Show("Cloud gone: task effect " + GameObject.Find("TaskEffect(Clone)"));
// The quest is marked completed directly in the profile, and then every building rechecks its
// state against the current levels.
profile.buildings[s.Quest.name].Completed = true;
Building.CheckAllBuildingStates(profile.current_level, profile.last_open_level);
Show("Quest completed");
Host.Wait(2f);
Show($"Levels open: {string.Join(" ", LevelMap.main.levelButtons.Where(x => x.IsOpen).Select(x => x.levelNumber))}; altar done {profile.buildings[s.Altar.name].Completed}");

UIAssistant.main.ShowPage("CollectionChest");
Host.Frame();
foreach (var group in Scene.Page<CollectionChestController>("CollectionChest").GetComponentsInChildren<CollectionChestGroup>(false))
	Console.WriteLine($"   group {group.Info.GroupName}: {string.Join(", ", group.ParentForCards.GetComponentsInChildren<CollectionOnPageItem>(false).Select(x => x.Building.name + " " + x.State))}");
UIAssistant.main.ShowPage("MapPage");
Show("Collection chest seen; badge " + UIAssistant.main.GetComponentsInChildren<NotificationCounter>(false)[0].Badge.activeSelf);

s.Tutorials.gameObject.SetActive(true);
// NextStep acts as the loop step. It restores the previous target's layers and starts the next
// queued tutorial. On an empty queue it clears isPlaying, which ends the loop.
for (; MapCutScene.isPlaying; MapCutScene.main.NextStep())
{
	var scenario = MapCutScene.main.ActiveScenario;
	// During a step, ChangeClickableZone has moved the target to the "Tutorial" sorting layer set
	// up in Scene.
	Console.WriteLine($"   tutorial {scenario.data.tutorName} on {scenario.targetObj.name}, layer {scenario.targetObj.GetComponent<SpriteRenderer>().sortingLayerName}");
}
Show("Tutorials seen: " + string.Join(", ", profile.seenTutorials));

UIAssistant.main.ShowPage("Facebook");
var facebook = Scene.Page<FacebookWindow>("Facebook");
facebook.Connect();
Host.Frame();
Show($"Facebook {Online.main.mode}: {facebook.nameLabel.text}, avatar {facebook.userAvatarUI.GetComponent<UnityEngine.UI.Image>().sprite}");
facebook.Disconnect();
Show("Facebook " + Online.main.mode);

GamePauseController.main.Pause();
Show($"Paused: mine enabled {s.Mine.enabled}");
GamePauseController.main.Resume();
Show($"Resumed: mine enabled {s.Mine.enabled}");

UIAssistant.main.ShowPage("Languages");
var menu = Scene.Page<TMP_Dropdown>("Languages");
// Moves to the next option and wraps around; with three options, index 2 becomes (2 + 1) % 3 = 0.
menu.value = (menu.value + 1) % menu.options.Count;
Show($"Languages {string.Join(" ", menu.options.Select(x => x.text))}: {LocalizationAssistant.main.current_language} chosen");

// Reads only active TextMeshProUGUI children, each as its object name followed by its text.
static string[] Texts(Component c) => c.GetComponentsInChildren<TextMeshProUGUI>(false).Select(x => x.name + " " + x.text).ToArray();

void Show(string step)
{
	Console.WriteLine("== " + step);
	Console.WriteLine($"   profile {string.Join(" ", profile.inventory)}; states {string.Join(" ", LevelMap.main.mapBuildings.Select(b => b.name + " " + b.State))}");
	// Prints each MapEventNames value still queued in MapEventAssistant, then the texts of all
	// active pages under the UI.
	Console.WriteLine($"   page {UIAssistant.main.CurrentPage.name}; camera {LevelMap.main.CameraPosition}; events {string.Join(" ", Enum.GetValues<MapEventNames>().Where(MapEventAssistant.main.EventExists))}; texts {string.Join(" ", Texts(UIAssistant.main))}");
}
