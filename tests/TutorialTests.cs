/*
 * Tests for map tutorials run through MapCutScene. They check that unseen tutorials play in array
 * order on enable and that seen ones are saved. They also check that requests made during a
 * playing scenario wait their turn, the CanShowTutorial and ContainsType checks, and retargeting
 * when the component is enabled during its own scenario.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static MapTutorialType;

public class TutorialTests
{
	/// <summary>
	/// Shortcut to the scenario MapCutScene is playing now.
	/// </summary>
	static MapScenarioActionBase Active => MapCutScene.main.ActiveScenario;

	[Fact]
	public void OnStartUnseenSetsPlayInOrderStepByStep()
	{
		var s = Game.Start();
		var tutorials = s.Tutorials.gameObject;
		// Enabling the object starts the tutorials. The cut scene's entry 1 takes its target
		// transform and sorting set from tutorialArray entry 1.
		tutorials.SetActive(true);
		Assert.Equal(MineTutorial, Active.data.tutorName);
		Assert.Same(s.Station.transform, MapCutScene.main.mapTutorDataList[1].tutorTargetObjTransform);
		Assert.Same(s.Tutorials.tutorialArray[1].sortingLayersDuringTutorSet, MapCutScene.main.mapTutorDataList[1].sortingLayersDuringTutorSet);
		// Both types are written to the saved profile as soon as the set starts, before any step
		// is taken.
		Assert.Equal(new[] { MineTutorial, BuildingTutorial }, UserProfileUtils.ReadLocalProfileFromDevice().seenTutorials);
		MapCutScene.main.NextStep();
		Assert.Equal(BuildingTutorial, Active.data.tutorName);
		MapCutScene.main.NextStep();
		Assert.False(MapCutScene.isPlaying);

		// Re-enabling once every tutorial is seen plays nothing.
		tutorials.SetActive(false);
		tutorials.SetActive(true);
		Assert.False(MapCutScene.isPlaying);
		// BuildingTutorial is made unseen, and canSave is off so it is not saved again. Each of
		// the two re-enables then plays again from MineTutorial.
		s.Tutorials.tutorialArray[1].canSave = false;
		Game.Profile.seenTutorials.Remove(BuildingTutorial);
		for (var i = 0; i < 2; i++)
		{
			tutorials.SetActive(false);
			tutorials.SetActive(true);
			Assert.Equal(MineTutorial, Active.data.tutorName);
			MapCutScene.main.NextStep();
			MapCutScene.main.NextStep();
		}
	}

	[Fact]
	public void RequestsWaitForThePlayingScenario()
	{
		// MineTutorial is already seen and showOnStart is off, so enabling plays nothing by
		// itself.
		var s = Game.Start(p => p.seenTutorials.Add(MineTutorial), x => x.Tutorials.showOnStart = false);
		var log = new StringWriter();
		// Console output is captured to find the message logged for an empty sequence.
		Console.SetOut(log);
		s.Tutorials.gameObject.SetActive(true);
		// Requests made while BuildingTutorial plays are held. After each NextStep and frame they
		// run in order: index 0, then the sequence 1, 0.
		MapCutScene.main.PlayScenario(new List<MapTutorialType> { BuildingTutorial });
		s.Tutorials.OpenMapObjTutorial(0);
		s.Tutorials.OpenMapObjTutorCustomSequence(new List<int> { 1, 0 });
		Host.Frame();
		Assert.Equal(BuildingTutorial, Active.data.tutorName);
		MapCutScene.main.NextStep();
		Host.Frame();
		Assert.Equal(MineTutorial, Active.data.tutorName);
		MapCutScene.main.NextStep();
		Host.Frame();
		Assert.Equal(BuildingTutorial, Active.data.tutorName);
		MapCutScene.main.NextStep();
		Assert.Equal(MineTutorial, Active.data.tutorName);
		// An empty sequence plays nothing and logs a message naming the empty count.
		s.Tutorials.OpenMapObjTutorCustomSequence(new List<int>());
		Assert.Contains("tutorialSequenceIndexes.Count == 0", log.ToString());
	}

	[Fact]
	public void CanShowTutorialAndContainsType()
	{
		// With BuildingTutorial seen, the no-argument check is false, while the indexed check is
		// true for entry 0 and false for entry 1.
		var t = Game.Start(p => p.seenTutorials.Add(BuildingTutorial)).Tutorials;
		Assert.False(t.CanShowTutorial());
		Assert.True(t.CanShowTutorial(0));
		Assert.False(t.CanShowTutorial(1));
		Game.Profile.seenTutorials.Clear();
		Assert.True(t.CanShowTutorial());
		// Turning the cut scene off blocks even an unseen entry.
		MapCutScene.main.TurnOn = false;
		Assert.False(t.CanShowTutorial(0));
		Assert.True(t.ContainsType(MineTutorial));
		Assert.False(t.ContainsType(CharacterTutorial));
	}

	[Fact]
	public void EnabledDuringItsScenarioItRetargetsIt()
	{
		// The scenario is started before the tutorial component is enabled.
		var s = Game.Start(layout: x => x.Tutorials.showOnStart = false);
		MapCutScene.main.PlayScenario(new List<MapTutorialType> { MineTutorial });
		var a = Active;
		var point = new GameObject("TargetPoint").transform;
		point.SetParent(s.Altar.transform);
		// With targetObject cleared, the target is found by the name "Altar", and its child
		// TargetPoint becomes the target point and the mirror's source.
		s.Tutorials.tutorialArray[0].targetObject = null;
		a.data.tutorTargetObjName = "Altar";
		Host.Wait(1f);
		s.Tutorials.gameObject.SetActive(true);
		Host.Frame();
		Assert.Same(s.Altar.gameObject, a.targetObj);
		Assert.Same(point.gameObject, a.targetPoint);
		Assert.Same(point, a.tutorWin.GetComponent<MapTutMirrTransform>().sourceObj);
		Assert.Same(s.Tutorials.tutorialArray[0].sortingLayersAfterTutorSet, a.data.sortingLayersAfterTutorSet);
		// During the scenario the Mine sprite moves to the "Tutorial" sorting layer and global
		// interaction stays off until 0.6 s later.
		Assert.Equal("Tutorial", s.Mine.GetComponent<SpriteRenderer>().sortingLayerName);
		Assert.False(ZXInteraction.GlobalInteraction);
		Host.Wait(0.6f);
		Assert.True(ZXInteraction.GlobalInteraction);

		// Enabled while playing but before the scenario is active: it re-targets it after the wait.
		s.Tutorials.gameObject.SetActive(false);
		// Clearing targetObj shows that the later retargeting really sets it again.
		a.targetObj = null;
		MapCutScene.main.ActiveScenario = null;
		s.Tutorials.gameObject.SetActive(true);
		MapCutScene.main.ActiveScenario = a;
		Host.Wait(1f);
		Assert.Same(s.Altar.gameObject, a.targetObj);
	}
}
