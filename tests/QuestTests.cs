/*
 * Tests for a quest building on the level map. Each test builds a fresh scene with Game.Start,
 * passing a profile setup and sometimes a layout tweak. Host then advances simulated time or sends
 * clicks, and the test checks the building state, animations, map event queue, saved profile and
 * camera.
 */
using UnityEngine;
using Xunit;

public class QuestTests
{
	/// <summary>
	/// True while an event of this name is still waiting in the map event queue.
	/// </summary>
	static bool Queued(MapEventNames name) => MapEventAssistant.main.EventExists(name);

	[Fact]
	public void AppearsWhenItsLevelIsReached()
	{
		var ran = false;
		// With level 2 open, the quest becomes QuestNotDone, registers its reward prefab on level
		// 3, moves the camera and plays Show.
		var s = Game.Start(p => p.last_open_level = 2);
		Assert.Equal(BuildingState.QuestNotDone, Game.Profile.buildings["QuestBuilding"].State);
		Assert.Same(s.Quest.RewardPrefab, Level.all["3"].RewardPrefabs["QuestBuilding"]);
		Assert.Equal(new Vector3(10, 5, 0), LevelMap.main.CameraPosition);
		Assert.True(Game.Playing(s.Quest, "Show"));
		// A Delay callback added now does not run at once, only after 0.3 s of simulated time; by
		// then no ShowQuestBuilding event is left in the queue.
		MapEventAssistant.main.AddEvent(MapEventNames.Delay, () => ran = true);
		Assert.False(ran);
		Host.Wait(0.3f);
		Assert.True(ran);
		Assert.False(Queued(MapEventNames.ShowQuestBuilding));

		// With only level 1 open the building stays at state 0.
		Game.Start(p => p.last_open_level = 1);
		Assert.Equal(0, Game.Profile.buildings["QuestBuilding"].State);
		// The second lambda changes the layout so the quest is visible from level 2, which lets
		// current_level 2 activate it even though last_open_level is 1.
		Game.Start(p => { p.last_open_level = 1; p.current_level = 2; }, x => { x.Quest.VisibleAfterActivate = true; x.Quest.LevelToVisible = new LevelNumberInfo { Number = 2 }; });
		Assert.Equal(BuildingState.QuestNotDone, Game.Profile.buildings["QuestBuilding"].State);
		// A profile that already holds QuestNotDone still gets the reward prefab registered on
		// level 3.
		Game.Start(p => p.buildings["QuestBuilding"] = new BuildingInfo { State = BuildingState.QuestNotDone });
		Assert.True(Level.all["3"].RewardPrefabs.ContainsKey("QuestBuilding"));
	}

	/// <summary>
	/// Builds a scene at level 2 where the building is Completed but still QuestNotDone. The queued
	/// empty Delay event holds back the completion events until the test removes it. With
	/// checkLater, the building is also put in ObjectsToCheck.
	/// </summary>
	static Scene Completed(bool checkLater = false) => Game.Start(p =>
	{
		p.last_open_level = p.current_level = 2;
		p.buildings["QuestBuilding"] = new BuildingInfo { State = BuildingState.QuestNotDone, Completed = true };
		if (checkLater)
			SessionAssistant.main.ObjectsToCheck.Add("QuestBuilding");
		MapEventAssistant.main.AddEvent(MapEventNames.Delay, () => { });
	});

	[Fact]
	public void WhenCompletedItHidesAndOpensLevelsOnce()
	{
		var s = Completed();
		// While the Delay event is queued, CheckState does not finish the scenario.
		s.Quest.CheckState(2, 2);
		Assert.False(s.Quest.IsBuildingScenarioDone());
		MapEventAssistant.main.RemoveEvent(MapEventNames.Delay);
		Assert.False(Queued(MapEventNames.PurchaseQuestBuilding));
		Assert.True(Queued(MapEventNames.OpenLevels));
		Assert.True(Game.Playing(s.Quest, "Hide"));
		Assert.True(s.Quest.IsBuildingScenarioDone());
		Assert.True(Game.Profile.buildings["Altar"].Completed);
		// The saved profile shows levels opened up to 4 and the quest reset to NotActive.
		var saved = UserProfileUtils.ReadLocalProfileFromDevice();
		Assert.Equal(4, saved.last_open_level);
		Assert.Equal(BuildingState.NotActive, saved.buildings["QuestBuilding"].State);
		// The camera follows the quest's AnchorCamera child for less than 0.2 s.
		Assert.Same(s.Quest.transform.Find("AnchorCamera"), LevelMap.main.FollowTarget);
		Host.Wait(0.2f);
		Assert.Null(LevelMap.main.FollowTarget);
		Assert.True(Game.Playing(s.Altar, "Done"));
		// Level button 3 opens only after one more second, and the OpenLevels event is then gone
		// from the queue.
		Assert.False(LevelMap.main.levelButtons[3].IsOpen);
		Host.Wait(1f);
		Assert.True(LevelMap.main.levelButtons[3].IsOpen);
		Assert.False(Queued(MapEventNames.OpenLevels));
		Assert.True(s.Quest.transform.Find("Counter").gameObject.activeSelf);

		// When the building is listed in ObjectsToCheck, removing the Delay leaves its state at
		// QuestNotDone.
		Completed(true);
		MapEventAssistant.main.RemoveEvent(MapEventNames.Delay);
		Assert.Equal(BuildingState.QuestNotDone, Game.Profile.buildings["QuestBuilding"].State);
	}

	[Fact]
	public void AClickShowsTheCloudThenTheCharacter()
	{
		var s = Game.Start(p => p.last_open_level = 2);
		var cloud = s.Quest.transform.Find("Cloud").gameObject;
		// Waits 0.5 s before the first click.
		Host.Wait(0.5f);
		Host.Click(s.Quest.gameObject);
		Assert.True(cloud.activeSelf);
		Assert.True(Game.Playing(s.Quest, "Click"));
		// After 2.1 s the cloud is hidden and the camera sits at (20, 0, 0). The task effect is
		// placed at (20, 1, 0), one unit above it.
		Host.Wait(2.1f);
		Assert.False(cloud.activeSelf);
		Assert.Equal(new Vector3(20, 0, 0), LevelMap.main.CameraPosition);
		Assert.Equal(new Vector3(20, 1, 0), GameObject.Find("TaskEffect(Clone)").transform.position);
		Host.Wait(2.1f);
		Assert.Null(GameObject.Find("TaskEffect(Clone)"));

		// Clicking with RightShift held plays Hide and shows no cloud.
		Host.Keys.Add(KeyCode.RightShift);
		Host.Click(s.Quest.gameObject);
		Assert.True(Game.Playing(s.Quest, "Hide"));
		Assert.False(cloud.activeSelf);
		Host.Keys.Clear();
		// A plain click while Hide is still playing does not switch to Click.
		Host.Click(s.Quest.gameObject);
		Assert.True(Game.Playing(s.Quest, "Hide"));
		// With global interaction off, a click shows no cloud even after the wait.
		ZXInteraction.SetGlobalInteraction(false);
		Host.Wait(2.1f);
		Host.Click(s.Quest.gameObject);
		Assert.False(cloud.activeSelf);
	}
}
