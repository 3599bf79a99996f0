// Stand-in for More Effective Coroutines (an engine add-on): coroutines that run on the engine's frames and can be paused.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
	public static class Timing
	{
		internal static bool paused;

		public static void RunCoroutine(IEnumerator<float> routine) => Host.StartCoroutine(Run(routine), null);

		// A yielded number is the time to wake, at the earliest on the next frame.
		static IEnumerator Run(IEnumerator<float> routine)
		{
			while (routine.MoveNext())
			{
				var wake = routine.Current;
				do
					yield return null;
				while (paused || Time.time < wake);
			}
		}

		public static float WaitForSeconds(float seconds) => Time.time + seconds;
		public static void PauseCoroutines() => paused = true;
		public static void ResumeCoroutines() => paused = false;
	}
}
