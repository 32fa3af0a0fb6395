// Stand-in for the Unity engine: UnityEngine.UI widgets, UnityEvent, and the EventSystems and SocialPlatforms namespaces.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> listener in listeners.ToArray()) listener(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>Present so that the namespace exists; nothing here dispatches UI events.</summary>
	public class EventSystem : MonoBehaviour {}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Present so that the namespace exists.</summary>
	public interface ILocalUser {}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	/// <summary>Setting text raises nothing; onEndEdit is what the UI raises when editing ends.</summary>
	public class InputField : MonoBehaviour
	{
		public class SubmitEvent : UnityEvent<string> {}

		public string text = "";
		[NonSerialized] public SubmitEvent onEndEdit = new SubmitEvent();
	}

	public class Toggle : MonoBehaviour
	{
		public class ToggleEvent : UnityEvent<bool> {}

		bool on;
		[NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();

		/// <summary>A change raises onValueChanged.</summary>
		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text;
			public OptionData() {}
			public OptionData(string text) { this.text = text; }
		}

		public class DropdownEvent : UnityEvent<int> {}

		public List<OptionData> options = new List<OptionData>();
		int selected;
		[NonSerialized] public DropdownEvent onValueChanged = new DropdownEvent();

		/// <summary>A change raises onValueChanged.</summary>
		public int value
		{
			get { return selected; }
			set
			{
				value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
				if (selected == value) return;
				selected = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
