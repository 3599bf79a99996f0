using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	// A fresh scene from the example's builder, changed by layout, started with the profile set up.
	public static Scene Start(Action<UserProfile> setup = null, Action<Scene> layout = null, string path = null)
	{
		var s = Scene.Build(path ?? Path.Combine(Path.GetTempPath(), "map-tests", Guid.NewGuid().ToString()));
		layout?.Invoke(s);
		s.Start(setup);
		return s;
	}

	public static UserProfile Profile => ProfileAssistant.main.RealLocalProfile;
	public static string Page => UIAssistant.main.CurrentPage.name;
	public static bool Playing(Component c, string state) => c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
}
