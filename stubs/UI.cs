// Stand-in for Unity's UI, UnityEvent and TextMesh Pro (engine parts, not rebuilt): the members the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color;
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent<T0>
	{
		List<Action<T0>> listeners = new List<Action<T0>>();
		public void AddListener(Action<T0> call) => listeners.Add(call);
		public void RemoveAllListeners() => listeners.Clear();
		public void Invoke(T0 arg) => listeners.ToList().ForEach(l => l(arg));
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : Behaviour { public string text; }

	public class TMP_Dropdown : Behaviour
	{
		int mValue;
		public List<OptionData> options = new List<OptionData>();
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();

		public int value
		{
			get => mValue;
			set
			{
				if (mValue == value)
					return;
				// Stores any number unclamped, unlike TMP_Dropdown, which clamps the value to the
				// options' range.
				mValue = value;
				onValueChanged.Invoke(value);
			}
		}

		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}
	}
}
