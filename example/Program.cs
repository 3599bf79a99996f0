// The engine's part: builds the scene, starts it and plays one short session through each job.
using System;
using System.Linq;
using TMPro;
using UnityEngine;

var s = Scene.Build(Application.persistentDataPath);
s.Start(p =>
{
	// A second run goes on from what the first one saved.
	if (p.last_open_level > 0)
		return;
	p.last_open_level = p.current_level = 2;
	p["Wood"] = 30;
	p["Gem"] = 5;
	p["Coins"] = 150;
	p.WorldNotificationCounters[NotificationCounterNames.CollectionsChest] = 1;
	p.collectionItems["Mine"] = new CollectionItemData { State = CollectionItemCardState.New };
	p.collectionGroups["Sea"] = new CollectionChestGroupData { State = CollectionGroupState.Unlocked };
	p.collectionGroups["Forest"] = new CollectionChestGroupData { State = CollectionGroupState.Done };
});
var profile = ProfileAssistant.main.RealLocalProfile;
Show("Map started: buildings initialized and checked");
Host.Wait(1f);
Show("After the map events");
Console.WriteLine("   station sign: " + s.Station.Sign.transform.Find("SignImage").GetComponent<SpriteRenderer>().sprite);

Host.Click(s.Station.gameObject);
Show("Air station clicked");
Console.WriteLine($"   FirstTraveling {profile.FirstTraveling}, sign shown {s.Station.Sign.gameObject.activeSelf}, achievements: {string.Join(", ", profile.achievements)}");
Host.Wait(2f);
Show("Air station bought");
foreach (Transform container in Scene.Page<AirStationAwardPopup>("Award_AirStation").GetComponentsInChildren<ItemUIContainer>(true).Select(x => x.transform))
	Console.WriteLine($"   {container.name}: {string.Join(", ", container.GetComponentsInChildren<TextMeshProUGUI>(true).Select(x => x.transform.parent.name + " " + x.text))}");

Host.Click(s.Station.gameObject);
Show("Air station clicked once bought");
UIAssistant.main.ShowPage("MapPage");

if (s.Mine.UpgradeLevel < 3)
{
	Host.Click(s.Mine.gameObject);
	Show("Mine clicked");
	var popup = Scene.Page<UpgradeMinePopup>("UpgradeMine");
	Console.WriteLine($"   popup: {string.Join(", ", popup.GetComponentsInChildren<TextMeshProUGUI>(false).Select(x => x.name + " " + x.text))}, image {popup.GetComponentsInChildren<SpriteRenderer>(false).Single().name}");
	Host.Frame();
	popup.UpgradeMine();
	Host.Frame();
	Show($"Mine upgrade asked: level {s.Mine.UpgradeLevel}");
	UIAssistant.main.ShowPage("MapPage");
}

Host.Click(s.Quest.gameObject);
Show("Quest building clicked: cloud " + s.Quest.GetComponentsInChildren<DialogCloud>(true)[0].gameObject.activeSelf);
Host.Wait(2.1f);
Show("Cloud hidden: task effect " + (GameObject.Find("TaskEffect(Clone)") ? "shown" : "none"));

profile.buildings[s.Quest.name].Completed = true;
Building.CheckAllBuildingStates(profile.current_level, profile.last_open_level);
Show("Quest completed");
Host.Wait(2f);
Show($"Levels opened to {profile.last_open_level}: {string.Join(" ", LevelMap.main.levelButtons.Where(x => x.IsOpen).Select(x => x.levelNumber))}; altar done {profile.buildings[s.Altar.name].Completed}");

UIAssistant.main.ShowPage("CollectionChest");
Host.Frame();
foreach (var group in Scene.Page<CollectionChestController>("CollectionChest").GetComponentsInChildren<CollectionChestGroup>(false))
	Console.WriteLine($"   group {group.Info.GroupName}: {string.Join(", ", group.ParentForCards.GetComponentsInChildren<CollectionOnPageItem>(false).Select(x => x.Building.name + " " + x.State))}");
Show("Collection chest shown; badge shown " + UIAssistant.main.GetComponentsInChildren<NotificationCounter>(true)[0].Badge.activeSelf);
UIAssistant.main.ShowPage("MapPage");

s.Tutorials.gameObject.SetActive(true);
Host.Frame();
while (MapCutScene.isPlaying)
{
	var scenario = MapCutScene.main.ActiveScenario;
	Console.WriteLine($"   tutorial {scenario.data.tutorName} on {scenario.targetObj.name}, layer {scenario.targetObj.GetComponent<SpriteRenderer>().sortingLayerName}");
	Host.Wait(1f);
	MapCutScene.main.NextStep();
}
Show("Tutorials played: seen " + string.Join(", ", profile.seenTutorials));

UIAssistant.main.ShowPage("Facebook");
var facebook = Scene.Page<FacebookWindow>("Facebook");
facebook.Connect();
Host.Wait(0.2f);
Show($"Facebook connected: {Online.main.mode}, name {facebook.nameLabel.text}, avatar {facebook.userAvatarUI.GetComponent<UnityEngine.UI.Image>().sprite}");
facebook.Disconnect();
Show("Facebook disconnected: " + Online.main.mode);
UIAssistant.main.ShowPage("MapPage");

GamePauseController.main.Pause();
Show($"Paused: map enabled {LevelMap.main.enabled}, mine enabled {s.Mine.enabled}");
GamePauseController.main.Resume();
Show($"Resumed: map enabled {LevelMap.main.enabled}, mine enabled {s.Mine.enabled}");

UIAssistant.main.ShowPage("Languages");
var menu = Scene.Page<TMP_Dropdown>("Languages");
Console.WriteLine($"   languages: {string.Join(", ", menu.options.Select(x => x.text))}, selected {menu.value}");
menu.value = (menu.value + 1) % menu.options.Count;
Show("Language chosen: " + LocalizationAssistant.main.current_language);

void Show(string step)
{
	Console.WriteLine("== " + step);
	Console.WriteLine($"   profile: {string.Join(", ", profile.inventory.Select(x => x.Key + " " + x.Value))}; counters: {string.Join(", ", UnityEngine.Object.FindObjectsOfType<ItemCounter>().Select(x => x.ItemID + " " + x.GetComponent<TextMeshProUGUI>().text))}");
	Console.WriteLine($"   states: {string.Join(", ", LevelMap.main.mapBuildings.Select(b => b.name + " " + b.State))}; page {UIAssistant.main.CurrentPage.name}; camera {LevelMap.main.CameraPosition}");
	Console.WriteLine($"   events: {string.Join(" ", Enum.GetValues<MapEventNames>().Where(MapEventAssistant.main.EventExists))}");
}
