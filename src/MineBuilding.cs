/*
 * The mine keeps its upgrade level in its profile building record, and Initialize raises a level
 * of 0 to 1. An upgrade spends Prices[level] coins before the level goes up. A click on a shown
 * mine opens the upgrade popup and hands it this mine.
 */
using UnityEngine;

public enum BuildingResourceType
{
	Wood,
	Mana,
	Gem
}

public class MineBuilding : Building
{
	public int[] Prices;
	public int[] ItemCounts;
	public BuildingResourceType MineType;

	public int UpgradeLevel
	{
		// Reads the record created by Building.Initialize, so it throws if called before that.
		get { return ProfileAssistant.main.RealLocalProfile.buildings[name].UpgradeLevel; }
		set { ProfileAssistant.main.RealLocalProfile.buildings[name].UpgradeLevel = value; }
	}

	public override void Initialize(bool needCreateObject = true)
	{
		base.Initialize(needCreateObject);

		// A mine is built at level 1.
		if (UpgradeLevel == 0)
		{
			UpgradeLevel = 1;
		}
	}

	public bool CanUpgrade()
	{
		// Example: at level 1 with Prices {0, 100, 250}, the check needs at least 100 coins.
		return ProfileAssistant.main.RealLocalProfile["Coins"] >= Prices[UpgradeLevel];
	}

	public void IncreaseUpgradingLevel()
	{
		// The price is taken before the increment, so it is the cost of the current level: 100
		// coins to go from level 1 to 2.
		ProfileAssistant.main.RealLocalProfile["Coins"] -= Prices[UpgradeLevel];
		UpgradeLevel++;
		ProfileAssistant.main.SaveUserInventory();
		ItemCounter.RefreshAll();
	}

	public override void OnClick()
	{
		if (State == BuildingState.Shown)
		{
			UIAssistant.main.ShowPage("UpgradeMine");
			// ShowPage has just activated the page, which lets GameObject.Find see it by name.
			GameObject.Find("UpgradeMine").GetComponent<UpgradeMinePopup>().SetBuilding(this);
		}
	}
}
