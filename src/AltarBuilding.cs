/*
 * The altar building records its completion in the profile's building record and can play a "Done"
 * animation. The same file holds small map helpers: a timed dialog cloud, a short-lived task
 * effect and holders for a purchase target and a price.
 */
using System;
using System.Collections;
using UnityEngine;

public class AltarBuilding : Building
{
	public LevelNumberInfo PlayLevelNumber;

	public void Done(bool withAnimation)
	{
		// The dictionary indexer throws when Initialize has not yet created this building's
		// record.
		ProfileAssistant.main.RealLocalProfile.buildings[name].Completed = true;

		if (withAnimation)
		{
			DoneAnimation();
		}
	}

	public void DoneAnimation()
	{
		SetAnimationTrigger("Done");
	}
}

// Shown over a building; after ShowTime seconds the building hears that it has gone.
public class DialogCloud : MonoBehaviour
{
	public float ShowTime = 2f;

	public void Show(Action<DialogCloud> hidden)
	{
		// The cloud is switched on first, because a coroutine cannot start on an inactive object.
		gameObject.SetActive(true);
		StartCoroutine(HideCoroutine(hidden));
	}

	private IEnumerator HideCoroutine(Action<DialogCloud> hidden)
	{
		yield return new WaitForSeconds(ShowTime);

		hidden(this);
	}
}

public class TaskEffect : MonoBehaviour
{
	public static void ShowMapEffect(Vector3 position, float seconds)
	{
		// The copy is named "TaskEffect(Clone)" and is destroyed after the given number of
		// seconds; the template is fetched by name from ContentAssistant.
		Destroy(Instantiate(ContentAssistant.main.GetItem("TaskEffect"), position, Quaternion.identity, null), seconds);
	}
}

public class BuildingPurchaser : MonoBehaviour
{
	public Building Building;

	public void SetBuilding(Building building)
	{
		Building = building;
	}
}

public class GoldEnoughCounter : MonoBehaviour
{
	public static int Price;
}
