/*
 * Lays out the scene hierarchy under a root that stays inactive while components are added and
 * wired, so no Awake runs until Start switches the root on. Build first resets the static state
 * left by an earlier run, which lets one process build the scene again: the Host, Level.all, the
 * page transition count, the tutorial flag and the global interaction flag. Start then applies the
 * caller's profile setup, refreshes the counters and runs one frame. Page finds a page by name
 * under the UIAssistant, including inactive pages. Go, Add and Building create named children, and
 * names matter here because the scripts look objects up by name.
 */
using System.Collections.Generic;
using System.Linq;
using EleckTek.PauseTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Lays out in code the scene that the scripts expect, as the engine's scene file would hold it.
public class Scene
{
	public GameObject Root, Map, Slots;
	public AirStation Station;
	public QuestBuilding Quest;
	public AltarBuilding Altar;
	public MineBuilding Mine;
	public CallMapTutorial Tutorials;
	public Online Online;

	public static Scene Build(string dataPath)
	{
		// Each of these statics outlives a scene, so a second Build in the same process would
		// otherwise start from the previous run's values.
		Host.Reset();
		Level.all.Clear();
		CPanel.uiAnimation = 0;
		MapCutScene.isPlaying = false;
		// Building.Purchase turns global interaction off, and an earlier run could leave it off,
		// which would make every click on a building ignored.
		ZXInteraction.SetGlobalInteraction(true);
		Application.persistentDataPath = dataPath;
		var s = new Scene { Root = new GameObject("Scene") };
		// While the root is inactive, no component added below runs Awake, so every field can be
		// wired before any script sees it.
		s.Root.SetActive(false);
		var root = s.Root.transform;

		var assistants = Go("Assistants", root);
		assistants.AddComponent<ProfileAssistant>();
		assistants.AddComponent<MapEventAssistant>();
		assistants.AddComponent<SessionAssistant>();
		assistants.AddComponent<ControlAssistant>();
		assistants.AddComponent<AchievAssistant>();
		var localization = assistants.AddComponent<LocalizationAssistant>();
		localization.languages = new() { SystemLanguage.English, SystemLanguage.German, SystemLanguage.Russian };
		var content = assistants.AddComponent<ContentAssistant>();
		s.Online = assistants.AddComponent<Online>();
		s.Online.accountName = "Facebook Player";
		s.Online.accountAvatar = new Sprite { name = "FacebookAvatar" };
		var cutScene = assistants.AddComponent<MapCutScene>();
		// MapCutScene.NextStep reads MapTutMirrTransform from this window, and the window stays
		// hidden until a step shows it.
		cutScene.tutorWin = Add<MapTutMirrTransform>("TutorialWindow", root, false).gameObject;

		// Templates sit under an inactive parent so they run no scripts of their own;
		// ContentAssistant.GetItem finds them by object name.
		var prefabs = Go("Prefabs", root, false).transform;
		var sprites = Add<ItemSprites>("RewardItemSprites", prefabs);
		content.cItems.Add(sprites.gameObject);
		content.cItems.Add(Go("TaskEffect", prefabs));
		foreach (var id in new[] { "Wood", "Gem", "Mana", "Coins" })
		{
			var item = Go(id, prefabs);
			Add<TextMeshProUGUI>("Count", item.transform);
			Add<Image>("Icon", item.transform);
			content.cItems.Add(item);
		}
		// Skip(2) passes over RewardItemSprites and TaskEffect, so sprites exist only for Wood,
		// Gem, Mana and Coins, named for example "WoodIcon".
		sprites.Sprites = content.cItems.Skip(2).Select(x => new ItemSprites.ItemSprite { ItemID = x.name, SpriteRef = new Sprite { name = x.name + "Icon" } }).ToArray();
		var group = Add<CollectionChestGroup>("GroupItem", prefabs);
		group.ColorizedBack = Add<Image>("Back", group.transform);
		group.ParentForCards = Go("Cards", group.transform).transform;
		var card = Add<CollectionOnPageItem>("Card", prefabs);

		s.Map = Go("Map", root);
		var map = s.Map.AddComponent<LevelMap>();
		var location = Add<CollectionChestMap>("Location", s.Map.transform);
		// Each building's collection attribute names one of these three groups.
		location.groups = new[] { Group("Forest", new Color(0, 1, 0)), Group("Sea", new Color(0, 0, 1)), Group("Hills", new Color(1, 1, 0)) };
		map.CurrentLocation = location.gameObject;
		for (var i = 1; i <= 5; i++)
		{
			var button = Add<LevelButton>("Level" + i, s.Map.transform);
			button.levelNumber = i;
			// Buttons 1 to 5 sit at x = 5, 10, 15, 20 and 25.
			button.transform.localPosition = new Vector3(i * 5, -5, 0);
			map.levelButtons.Add(button);
		}

		s.Station = Building<AirStation>(map, "AirStation", 1, "Forest");
		// Program's setup grants exactly 30 Wood and 5 Gem, which matches this price.
		s.Station.PriceItems = new InventoryItemInfo[] { new() { ItemID = "Wood", Count = 30 }, new() { ItemID = "Gem", Count = 5 } };
		// AirStationAwardPopup copies these vouchers each time its page is enabled.
		s.Station.Vauchers = new[] { Award("Wood", 10), Award("Gem", 2), Award("Coins", 50) };
		s.Station.Sign = Add<BuildingSign>("Sign", s.Station.transform);
		var sign = s.Station.Sign.gameObject.AddComponent<SignSprite>();
		sign.SuccessSprite = new Sprite { name = "SignGreen" };
		sign.WarningSprite = new Sprite { name = "SignRed" };
		// Program reads this child's sprite to show which sign sprite is in use.
		Add<SpriteRenderer>("SignImage", sign.transform);

		s.Altar = Building<AltarBuilding>(map, "Altar", 1, "Hills");
		s.Altar.PlayLevelNumber = new() { Number = 3 };
		Go("PivotPoint", s.Altar.transform).transform.localPosition = new Vector3(0, 1, 0);
		s.Altar.transform.localPosition = new Vector3(20, 0, 0);
		// Levels are keyed by their number as a string, which is also how Building.ParseRewards
		// looks them up.
		Level.all["3"] = new Level { name = "3", FirstStageProfile = new() { levelNumber = 3 } };

		s.Quest = Building<QuestBuilding>(map, "QuestBuilding", 2, "Hills");
		s.Quest.QuestCharacter = s.Altar;
		s.Quest.OpenLevelsTo = 4;
		// An empty list makes ParseRewards look up no Level at all.
		s.Quest.RewardLevels = new string[0];
		s.Quest.RewardPrefab = Add<RewardPrefab>("Reward", s.Quest.transform, false);
		s.Quest.transform.localPosition = new Vector3(10, 0, 0);
		Go("AnchorCamera", s.Quest.transform).transform.localPosition = new Vector3(0, 5, 0);
		// The cloud starts inactive, and ShowDialogCloud finds it through inactive children and
		// then switches it on.
		Add<DialogCloud>("Cloud", s.Quest.transform, false);

		s.Mine = Building<MineBuilding>(map, "Mine", 1, "Sea");
		// Prices is indexed by the mine's upgrade level. Initialize raises level 0 to 1, so the
		// first upgrade costs Prices[1] = 100 and the second costs 250.
		s.Mine.Prices = new[] { 0, 100, 250 };
		s.Mine.ItemCounts = new[] { 5, 8, 12 };
		s.Mine.MineType = BuildingResourceType.Mana;

		s.Slots = Go("Slots", root);
		Add<Slot>("Slot1", s.Slots.transform);
		Add<Slot>("Slot2", s.Slots.transform);
		assistants.AddComponent<GamePauseController>();
		// Registers Map with affectEveryone on the pause controller of the assistants object;
		// Program checks the effect through the mine's enabled flag.
		assistants.GetComponent<EleckTek.PauseController>().gameObjectAttributes.Add(new GameObjectAttributes { gameObject = s.Map, affects = GameObjectAttributes.PausingAffects.affectEveryone });

		// Built inactive; Program activates it later to start the tutorials.
		s.Tutorials = Add<CallMapTutorial>("Tutorials", s.Map.transform, false);
		s.Tutorials.showOnStart = true;
		s.Tutorials.tutorialArray = new[] { Tutorial(MapTutorialType.MineTutorial, s.Mine.transform), Tutorial(MapTutorialType.BuildingTutorial, s.Station.transform) };
		// Each tutorial is mirrored into MapCutScene data by type and target name, and NextStep
		// finds the target with GameObject.Find. Each step also locks clicks for 0.5 seconds.
		foreach (var set in s.Tutorials.tutorialArray)
			cutScene.mapTutorDataList.Add(new() { tutorName = set.tutorialType, tutorTargetObjName = set.targetObject.name, ClickAbilityDelay = 0.5f });

		var ui = Add<UIAssistant>("UI", root);
		var mapPage = Page("MapPage", ui, true);
		// UIAssistant.Show deactivates the current page before it switches, so a current page must
		// exist. Every other page starts inactive.
		ui.CurrentPage = mapPage;
		foreach (var id in new[] { "Wood", "Gem", "Mana", "Coins" })
		{
			Add<TextMeshProUGUI>(id + "Counter", mapPage.transform).gameObject.AddComponent<ItemCounter>().ItemID = id;
		}
		var chestCounter = Add<NotificationCounter>("ChestCounter", mapPage.transform);
		chestCounter.Badge = Go("Badge", chestCounter.transform);
		Page("SelectMap", ui);
		Page("win_BuyCoins", ui);

		var award = Page("Award_AirStation", ui).gameObject.AddComponent<AirStationAwardPopup>();
		award.Station = s.Station;
		var awardContainer = Go("AwardContainer", award.transform);
		for (var i = 0; i < 2; i++)
		{
			var container = Add<ItemUIContainer>("Awards" + i, awardContainer.transform);
			container.Key = "awards";
			container.ItemsMax = 3;
		}

		var upgrade = Page("UpgradeMine", ui).gameObject.AddComponent<UpgradeMinePopup>();
		foreach (var block in new[] { "UpgradeWood", "UpgradeMana", "UpgradeGem" })
		{
			// Each block nests a Building object with Level1 and Level2 renderers. Program expects
			// exactly one of the six to be active after the popup is set up.
			var images = Go("Building", Go(block, upgrade.transform).transform);
			Add<SpriteRenderer>("Level1", images.transform);
			Add<SpriteRenderer>("Level2", images.transform);
		}
		foreach (var label in new[] { "CountFromLabel", "CountToLabel", "PriceLabel" })
			Add<TextMeshProUGUI>(label, upgrade.transform);

		var chest = Page("CollectionChest", ui).gameObject.AddComponent<CollectionChestController>();
		chest.GroupItemPrefab = group.gameObject;
		chest.CardPrefab = card.gameObject;
		chest.ParentForGroups = Go("Groups", chest.transform).transform;

		var facebook = Page("Facebook", ui).gameObject.AddComponent<FacebookWindow>();
		facebook.nameLabel = Add<TextMeshProUGUI>("Name", facebook.transform);
		// UserAvatarUI.Refresh writes into an Image on its own object, so the Image is added
		// before it.
		facebook.userAvatarUI = Add<Image>("Avatar", facebook.transform).gameObject.AddComponent<UserAvatarUI>();

		Page("Languages", ui).gameObject.AddComponent<LanguagesDropdownMenu>();
		return s;
	}

	// Awake and OnEnable for the whole scene, the profile set up as given, then the first frame (Start).
	public void Start(System.Action<UserProfile> setup = null)
	{
		// Activating the root runs Awake on the assistants, which sets their static main fields.
		// The setup has to come after this so ProfileAssistant.main exists.
		Root.SetActive(true);
		setup?.Invoke(ProfileAssistant.main.RealLocalProfile);
		ItemCounter.RefreshAll();
		NotificationCounter.RefreshAll();
		// LevelMap.Start runs in this frame and builds the buttons and building states from the
		// profile as set up above.
		Host.Frame();
	}

	/// <summary>
	/// First throws when no page has that name; GetComponent gives null when the page lacks T.
	/// </summary>
	public static T Page<T>(string name) => UIAssistant.main.GetComponentsInChildren<CPanel>(true).First(x => x.name == name).GetComponent<T>();

	static GameObject Go(string name, Transform parent, bool active = true)
	{
		var g = new GameObject(name);
		g.transform.SetParent(parent);
		g.SetActive(active);
		return g;
	}

	static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new() => Go(name, parent, active).AddComponent<T>();

	static CPanel Page(string name, UIAssistant ui, bool active = false) => Add<CPanel>(name, ui.transform, active);

	/// <summary>
	/// Building.Awake caches the Animator, and SetAnimationTrigger needs it. EnableColliders
	/// toggles the Collider2D, and ActivateCounter switches on the inactive "Counter" child.
	/// </summary>
	static T Building<T>(LevelMap map, string name, int level, string collection) where T : Building, new()
	{
		var g = Go(name, map.transform);
		g.AddComponent<Animator>();
		g.AddComponent<Collider2D>();
		Go("Counter", g.transform, false);
		var b = g.AddComponent<T>();
		b.LevelToActivate = new() { Number = level };
		b.Attributes = new[] { new BuildingAttribute { Key = CollectionChestController.CollectionKey, Value = collection } };
		// LevelMap.Start initializes and checks only the buildings in this list.
		map.mapBuildings.Add(b);
		return b;
	}

	static InventoryPrefabItemInfo Award(string id, int count) => new() { ContentName = id, ItemID = id, Count = count };

	static CollectionChestGroupInfo Group(string name, Color color) => new() { GroupName = name, BackColor = color, BackSprite = new Sprite { name = name + "Back" } };

	static CallMapTutorial.CallMapTutorialSet Tutorial(MapTutorialType type, Transform target)
	{
		// The renderer added to the target is the one whose sorting layer the tutorial switches to
		// "Tutorial" during its step and back to "Default" after it.
		var renderer = target.gameObject.AddComponent<SpriteRenderer>();
		List<SortingUILayerForObject> Layer(string name) => new() { new() { target = renderer, sortingLayerName = name } };
		return new() { tutorialType = type, targetObject = target, sortingLayersDuringTutorSet = Layer("Tutorial"), sortingLayersAfterTutorSet = Layer("Default") };
	}
}
