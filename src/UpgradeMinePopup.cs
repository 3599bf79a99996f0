/*
 * Fills a mine upgrade popup. SetBuilding must run first: it builds two upgrade steps from the
 * mine's prices and item counts, shows only the section for the mine's resource type, and writes
 * the from, to and price labels. UpgradeMine then either applies the upgrade and returns to the
 * previous page, or stores the price and opens the coin purchase page when the mine cannot
 * upgrade.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UpgradeMinePopup : MonoBehaviour
{
	private List<UpgradeMineInfo> UpgradeInfo;
	private Dictionary<BuildingResourceType, GameObject> MineTypeUI;

	protected MineBuilding mBuilding;

	private void Awake()
    {
		MineTypeUI = new Dictionary<BuildingResourceType, GameObject>();

		// Only sections found by name are registered, so a type without a matching child simply
		// has no UI entry.
		Transform woodUpgrade = ZXExtensions.FindDeepChild(transform, "UpgradeWood");
		if (woodUpgrade)
			MineTypeUI.Add(BuildingResourceType.Wood, woodUpgrade.gameObject);

		Transform manaUpgrade = ZXExtensions.FindDeepChild(transform, "UpgradeMana");
		if (manaUpgrade)
			MineTypeUI.Add(BuildingResourceType.Mana, manaUpgrade.gameObject);

		Transform gemUpgrade = ZXExtensions.FindDeepChild(transform, "UpgradeGem");
		if (gemUpgrade)
			MineTypeUI.Add(BuildingResourceType.Gem, gemUpgrade.gameObject);
    }


	private void OnEnable()
	{
	}

	public void SetBuilding(MineBuilding building)
	{
		mBuilding = building;

		if (building)
		{
			// Step i goes from level i to i+1, using Prices[i] and counts ItemCounts[i-1] to
			// ItemCounts[i]. A mine at UpgradeLevel 1 reads the first step and at 2 the second, so
			// UpgradeLevel must be 1 or 2 here.
			UpgradeInfo = new List<UpgradeMineInfo>
			{
				new UpgradeMineInfo
				{
					Price = mBuilding.Prices[1],
					ItemCountFrom = mBuilding.ItemCounts[0],
					ItemCountTo = mBuilding.ItemCounts[1],
				},
				new UpgradeMineInfo
				{
					Price = mBuilding.Prices[2],
					ItemCountFrom = mBuilding.ItemCounts[1],
					ItemCountTo = mBuilding.ItemCounts[2],
				}
			};

			foreach (KeyValuePair<BuildingResourceType, GameObject> pair in MineTypeUI)
			{
				if (pair.Key == building.MineType)
				{
					pair.Value.SetActive(true);

					Transform buildingImages = pair.Value.transform.Find("Building");

					foreach (Transform child in buildingImages)
					{
						child.gameObject.SetActive(false);
					}
					// Only the Building image at index UpgradeLevel - 1 stays visible; for
					// example, level 2 shows the second child.
					buildingImages.GetChild(mBuilding.UpgradeLevel - 1).gameObject.SetActive(true);
				}
				else
				{
					pair.Value.SetActive(false);
				}
			}

			TextMeshProUGUI countFromLabel = ZXExtensions.FindDeepChild(transform, "CountFromLabel", false).GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI countToLabel = ZXExtensions.FindDeepChild(transform, "CountToLabel", false).GetComponent<TextMeshProUGUI>();
			TextMeshProUGUI priceLabel = ZXExtensions.FindDeepChild(transform, "PriceLabel", false).GetComponent<TextMeshProUGUI>();

			countFromLabel.text = UpgradeInfo[mBuilding.UpgradeLevel - 1].ItemCountFrom.ToString();
			countToLabel.text = UpgradeInfo[mBuilding.UpgradeLevel - 1].ItemCountTo.ToString();
			priceLabel.text = UpgradeInfo[mBuilding.UpgradeLevel - 1].Price.ToString();
		}
	}

	public void UpgradeMine()
	{
		if (!mBuilding || CPanel.uiAnimation > 0)
		{
			return;
		}

		if (mBuilding.State == BuildingState.Shown)
		{
			if (mBuilding.CanUpgrade())
			{
				mBuilding.IncreaseUpgradingLevel();

				UIAssistant.main.ShowPreviousPage();
			}
			else
			{
				// Prices[UpgradeLevel] is the next step's price, the same value SetBuilding showed
				// in the price label.
				GoldEnoughCounter.Price = mBuilding.Prices[mBuilding.UpgradeLevel];
				UIAssistant.main.ShowPage("win_BuyCoins");
			}
		}
	}
}


public class UpgradeMineInfo
{
	public int Price;
	public int ItemCountFrom;
	public int ItemCountTo;
}
