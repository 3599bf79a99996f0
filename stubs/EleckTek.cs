// Stand-in for the EleckTek pause add-on: while activatePause is on, the listed objects' behaviours are disabled.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EleckTek.PauseTypes;

namespace EleckTek
{
	public class PauseController : MonoBehaviour
	{
		public List<GameObjectAttributes> gameObjectAttributes = new List<GameObjectAttributes>();
		List<Behaviour> paused;

		public bool activatePause
		{
			get => paused != null;
			set
			{
				if (value == activatePause)
					return;
				if (value)
				{
					paused = gameObjectAttributes.SelectMany(a => a.gameObject.GetComponentsInChildren<Behaviour>(true)).Where(b => b.enabled && b != this).ToList();
					paused.ForEach(b => b.enabled = false);
				}
				else
				{
					paused.ForEach(b => b.enabled = true);
					paused = null;
				}
			}
		}
	}
}

namespace EleckTek.PauseTypes
{
	public class GameObjectAttributes
	{
		public GameObject gameObject;
		public PausingAffects affects;
		public enum PausingAffects { affectEveryone }
	}
}
