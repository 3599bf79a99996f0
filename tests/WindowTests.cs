/*
 * Tests for three UI parts: the Facebook window's connect and disconnect, GamePauseController
 * stopping MEC coroutines and listed behaviours, and the language dropdown reading and setting the
 * current language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WindowTests
{
	[Fact]
	public void TheFacebookWindowSignsInAndOut()
	{
		// Before any connect, the window shows the profile name.
		Game.Start(p => p.name = "Me");
		var window = Scene.Page<FacebookWindow>("Facebook");
		var avatar = window.userAvatarUI.GetComponent<Image>();
		UIAssistant.main.ShowPage("Facebook");
		Assert.Equal("Me", window.nameLabel.text);
		window.Disconnect();
		// After Connect the avatar stays empty until the next frame, then shows the account's
		// avatar and name.
		window.Connect();
		Assert.Null(avatar.sprite);
		Host.Frame();
		Assert.Equal("Facebook Player", window.nameLabel.text);
		Assert.Same(Online.main.accountAvatar, avatar.sprite);
		// Changing the account name and connecting again still leaves the profile name as
		// "Facebook Player".
		Online.main.accountName = "Other";
		window.Connect();
		Host.Frame();
		Assert.Equal("Facebook Player", Game.Profile.name);
		window.Disconnect();
		Assert.Equal(FacebookMode.Offline, Online.main.mode);
	}

	[Fact]
	public void PauseStopsCoroutinesAndTheListedBehaviours()
	{
		var s = Game.Start();
		var steps = 0;
		// Increments once per coroutine step, so steps counts how many frames it ran.
		IEnumerator<float> Count()
		{
			while (true)
			{
				steps++;
				yield return 0f;
			}
		}
		Timing.RunCoroutine(Count());
		var slot = s.Slots.GetComponentsInChildren<Slot>(true)[0];
		// RunCoroutine has already taken one step, so steps staying at 1 through 0.3 s shows the
		// pause held; one Resume undoes two Pause calls. Slots keep running until AddSlots puts
		// them on the list.
		GamePauseController.main.Pause();
		GamePauseController.main.Pause();
		Host.Wait(0.3f);
		Assert.Equal(1, steps);
		Assert.False(s.Mine.enabled);
		Assert.True(slot.enabled);
		GamePauseController.main.Resume();
		Host.Frame();
		Assert.Equal(2, steps);
		Assert.True(s.Mine.enabled);
		GamePauseController.main.AddSlots();
		GamePauseController.main.Pause();
		Assert.False(slot.enabled);
		GamePauseController.main.Resume();
		GamePauseController.main.AddSlots();
		GamePauseController.main.RemoveSlots();
		// After add, add, remove, the controller's attribute list holds two entries.
		Assert.Equal(2, GamePauseController.main.GetComponent<EleckTek.PauseController>().gameObjectAttributes.Count);
	}

	[Fact]
	public void TheLanguageMenuLearnsTheChosenLanguageOnce()
	{
		Game.Start();
		var log = new StringWriter();
		Console.SetOut(log);
		// Setting German before the page is shown makes the dropdown select index 1.
		LocalizationAssistant.main.current_language = SystemLanguage.German;
		var menu = Scene.Page<TMP_Dropdown>("Languages");
		UIAssistant.main.ShowPage("Languages");
		Assert.Equal("English German Russian", string.Join(" ", menu.options.Select(x => x.text)));
		Assert.Equal(1, menu.value);
		UIAssistant.main.ShowPage("MapPage");
		UIAssistant.main.ShowPage("Languages");
		menu.value = 2;
		Assert.Equal(SystemLanguage.Russian, LocalizationAssistant.main.current_language);
		// Across two showings of the page, "learnt" is logged only once.
		Assert.Single(log.ToString().Split("learnt").Skip(1));
	}
}
