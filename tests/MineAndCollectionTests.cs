/*
 * Checks the mine's upgrade popup, the collections chest page and the Clone methods of profile
 * records. Upgrading is expected to leave 50 of 150 coins and save level 2, and the next upgrade,
 * priced 250, to open the coin shop without paying. The chest page should build its groups and
 * cards from the profile, mark the new card as seen and remove its groups after it is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MineAndCollectionTests
{
	[Fact]
	public void TheMinePopupShowsItsLevelAndUpgradesForCoins()
	{
		var s = Game.Start(p => { p.last_open_level = 1; p["Coins"] = 150; });
		var popup = Scene.Page<UpgradeMinePopup>("UpgradeMine");
		string Shown() => string.Join(" ", popup.GetComponentsInChildren<Component>(false).Where(x => x is TMPro.TextMeshProUGUI || x is SpriteRenderer).Select(x => x is TMPro.TextMeshProUGUI t ? t.text : x.transform.parent.parent.name + x.name));
		// Called before the popup is open; it is expected to change nothing.
		popup.UpgradeMine();
		Host.Click(s.Mine.gameObject);
		Assert.Equal("UpgradeManaLevel1 5 8 100", Shown());
		// Right after the click the level is expected to still be 1.
		popup.UpgradeMine();
		Assert.Equal(1, s.Mine.UpgradeLevel);
		Host.Frame();
		popup.UpgradeMine();
		Assert.Equal(50, Game.Profile["Coins"]);
		Assert.Equal(2, UserProfileUtils.ReadLocalProfileFromDevice().buildings["Mine"].UpgradeLevel);
		Assert.Equal("MapPage", Game.Page);
		Host.Click(s.Mine.gameObject);
		Assert.Equal("UpgradeManaLevel2 8 12 250", Shown());
		Host.Frame();
		popup.UpgradeMine();
		Assert.Equal(250, GoldEnoughCounter.Price);
		Assert.Equal("win_BuyCoins", Game.Page);
		Assert.Equal(50, Game.Profile["Coins"]);
	}

	[Fact]
	public void TheChestScreenBuildsGroupsAndCardsFromTheProfile()
	{
		Game.Start(p =>
		{
			p.WorldNotificationCounters[NotificationCounterNames.CollectionsChest] = 1;
			p.collectionItems["Mine"] = new CollectionItemData { State = CollectionItemCardState.New };
			p.collectionItems["Altar"] = new CollectionItemData { State = CollectionItemCardState.Opened };
			p.collectionGroups["Forest"] = new CollectionChestGroupData { State = CollectionGroupState.Done };
			p.collectionGroups["Hills"] = new CollectionChestGroupData { State = CollectionGroupState.Unlocked };
		});
		var page = Scene.Page<CollectionChestController>("CollectionChest");
		// Each group prints its name, background sprite, the blue channel of its tint, and its
		// cards' building names and states.
		string Shown() => string.Join(" | ", page.ParentForGroups.GetComponentsInChildren<CollectionChestGroup>(true).Select(g => g.Info.GroupName + " " + g.ColorizedBack.sprite.name + " " + g.ColorizedBack.color.b + ": " + string.Join(" ", g.ParentForCards.GetComponentsInChildren<CollectionOnPageItem>(true).Select(c => c.Building.name + " " + c.State))));
		UIAssistant.main.ShowPage("CollectionChest");
		Assert.Equal("Hills HillsBack 0: Altar Opened QuestBuilding Locked | Sea SeaBack 1: Mine New | Forest ForestBack 0: AirStation Locked", Shown());
		// Opening the page is expected to set the chest counter to -1 and save Mine as Opened,
		// while its card still shows New.
		Assert.Equal(-1, Game.Profile.WorldNotificationCounters[NotificationCounterNames.CollectionsChest]);
		Assert.Equal(CollectionItemCardState.Opened, UserProfileUtils.ReadLocalProfileFromDevice().collectionItems["Mine"].State);
		UIAssistant.main.ShowPage("MapPage");
		// A counter of -1 is not positive, so the map's badge is hidden.
		Assert.False(UIAssistant.main.GetComponentsInChildren<NotificationCounter>(false)[0].Badge.activeSelf);
		Host.Frame();
		// One frame after leaving, the page is expected to have no groups left.
		Assert.Equal(0, page.ParentForGroups.childCount);
		Game.Profile.WorldNotificationCounters[NotificationCounterNames.CollectionsChest] = 2;
		UIAssistant.main.ShowPage("CollectionChest");
		Host.Frame();
		// On the second visit Mine shows Opened and the counter of 2 stays as set.
		Assert.Equal("Hills HillsBack 0: Altar Opened QuestBuilding Locked | Sea SeaBack 1: Mine Opened | Forest ForestBack 0: AirStation Locked", Shown());
		Assert.Equal(2, Game.Profile.WorldNotificationCounters[NotificationCounterNames.CollectionsChest]);
	}

	[Fact]
	public void CopiesOfProfileRecordsKeepTheirOwnValues()
	{
		var info = new BuildingInfo { State = 3, CollectedRewardsOnLevels = new List<LevelNumberInfo> { new LevelNumberInfo { Number = 4 } } };
		var copy = (BuildingInfo)info.Clone();
		// Editing the copy's list item and adding to its list must leave the original's single
		// item at 4, so the list and its entries are expected to be copied.
		copy.CollectedRewardsOnLevels[0].Number = 5;
		copy.CollectedRewardsOnLevels.Add(new LevelNumberInfo());
		Assert.Equal(3, copy.State);
		Assert.Equal(4, info.CollectedRewardsOnLevels.Single().Number);
		Assert.Null(((BuildingInfo)new BuildingInfo().Clone()).CollectedRewardsOnLevels);
		Assert.Equal(CollectionGroupState.Done, ((CollectionChestGroupData)new CollectionChestGroupData { State = CollectionGroupState.Done }.Clone()).State);
		Assert.Equal(CollectionItemCardState.New, ((CollectionItemData)new CollectionItemData { State = CollectionItemCardState.New }.Clone()).State);
		var date = DateTime.Now;
		var card = (MapCardData)new MapCardData { State = MapCardState.Opened, OpenDate = date, NewOpen = true }.Clone();
		Assert.Equal((MapCardState.Opened, date, true), (card.State, card.OpenDate, card.NewOpen));
	}
}
