/*
 * Buys the air station by subtracting each price item from the local profile, saving the new
 * building state, then playing the show animation after UI animations finish and queueing a
 * delayed award page as a map event. Once bought, a click opens map selection instead of the base
 * click behavior.
 */
using System.Collections;
using UnityEngine;

public class AirStation : OpenLevelBuilding
{
	public override void Purchase()
	{
		if (IsEnoughResources)
		{
			foreach (InventoryItemInfo info in PriceItems)
			{
				ProfileAssistant.main.RealLocalProfile[info.ItemID] -= info.Count;
			}

			ItemCounter.RefreshAll();

			// The profile entry is written and saved here, while the in-scene State is only set
			// later inside the coroutine.
			ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = BuildingState.LevelNotCompleted;

			ProfileAssistant.main.RealLocalProfile.FirstTraveling = true;

			UserProfileUtils.WriteLocalProfileOnDevice();

			StopChangingSign();
            HideSign();

			StartCoroutine(PurchaseCoroutine());

			ActivateCounter();

			string world = ProfileAssistant.main.RealLocalProfile.CurrentMap.ToString();
			AchievAssistant.main.ChangeAchievState(achievGlobalTypes.WorldSecondary, achievTypes.SecBuildAllBuildings, string.Empty, world, 1);
		}
	}
	private IEnumerator PurchaseCoroutine()
	{
		while (CPanel.uiAnimation > 0)
		{
			yield return 0;
		}

		SetAnimationTrigger(BuildingStateNames.Show);
		State = BuildingState.LevelNotCompleted;

		ReceiveVauchers(true);

		MapEventAssistant.main.AddEvent(MapEventNames.OpenTrevelPopup, OpenTrevelPopup);
	}

	private void OpenTrevelPopup()
	{
		StartCoroutine(OpenTrevelPopupCoroutine());
	}
	private IEnumerator OpenTrevelPopupCoroutine()
	{
		yield return new WaitForSeconds(1.5f);

		MapEventAssistant.main.RemoveEvent(MapEventNames.OpenTrevelPopup);

		UIAssistant.main.ShowPage("Award_AirStation");
	}


	public override void OnClick()
	{
		UnityEngine.Debug.Log("AirStation OnClick");

		if (State == BuildingState.LevelNotCompleted)
		{
			UIAssistant.main.ShowPage("SelectMap");
		}
		else
		{
			base.OnClick();
		}
	}
}
