using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace ObroVik
{
	/// <summary>
	/// The debug panel's list of tunable fields: one row per public field of the general data, not
	/// marked DebugHide. A changed value is written to the field, saved in PlayerPrefs and applied
	/// again at the next start.
	/// </summary>
	public class TTDebugManager : TTBehaviour
	{
		const string prefsPrefix = "DebugParam_";

		List<DebugParam> debugParams = new List<DebugParam>();
		Dictionary<string, Action> watchers = new Dictionary<string, Action>();
		bool isInitialized;

		/// <summary>
		/// Runs once; later calls do nothing.
		/// </summary>
		public void InitDebugPanel()
		{
			if (isInitialized)
			{
				return;
			}
			isInitialized = true;

			ScriptableGeneralData generalData = dataHolder.generalData;
			foreach (FieldInfo field in typeof(ScriptableGeneralData).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (field.IsDefined(typeof(DebugHideAttribute), false))
				{
					continue;
				}

				DebugParam param = new DebugParam(field.Name, field.FieldType, field.GetValue(generalData));
				CreateRow(param, field);
				debugParams.Add(param);

				string saved = TTPlayerPrefs.GetString(prefsPrefix + field.Name);
				if (saved.Length > 0)
				{
					SetParam(field.Name, saved);
				}
			}
		}

		/// <summary>
		/// Parses the value in the param's string form (e.g. 1.5, True, 1_2 for a vector or range)
		/// into the general data field. An empty or unparsable value changes nothing.
		/// </summary>
		public void SetParam(string name, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return;
			}

			DebugParam param = debugParams.Find(p => p.id == name);
			if (param == null)
			{
				Debug.LogWarning("TTDebugManager: unknown param " + name);
				return;
			}

			try
			{
				param.FromString(value);
				typeof(ScriptableGeneralData).GetField(name).SetValue(dataHolder.generalData, param.value);
			}
			catch (Exception e)
			{
				Debug.LogWarning("TTDebugManager: cannot set " + name + " to " + value + ": " + e.Message);
				return;
			}

			TTPlayerPrefs.SetString(prefsPrefix + name, value);
			Debug.Log("Debug param " + param.ToLogString());
			param.NotifyUpdate();

			Action watcher;
			if (watchers.TryGetValue(name, out watcher))
			{
				watcher();
			}
		}

		public void RequestWatchParam(string name, Action watcher)
		{
			Action current;
			watchers.TryGetValue(name, out current);
			watchers[name] = current + watcher;
		}

		public void RequestUnwatchParam(string name, Action watcher)
		{
			Action current;
			if (watchers.TryGetValue(name, out current))
			{
				current -= watcher;
				if (current == null)
				{
					watchers.Remove(name);
				}
				else
				{
					watchers[name] = current;
				}
			}
		}

		/// <summary>
		/// A row under this object: a label, an optional hint, then a toggle for a bool or one input
		/// per component (two for vectors and ranges, three for Vector3).
		/// </summary>
		void CreateRow(DebugParam param, FieldInfo field)
		{
			GameObject row = new GameObject(param.id);
			row.transform.SetParent(transform, false);

			DebugTextAttribute label = (DebugTextAttribute)Attribute.GetCustomAttribute(field, typeof(DebugTextAttribute));
			AddChild(row, "Label").AddComponent<Text>().text = label != null ? label.text : param.id;

			DebugHintAttribute hint = (DebugHintAttribute)Attribute.GetCustomAttribute(field, typeof(DebugHintAttribute));
			if (hint != null)
			{
				AddChild(row, "Hint").AddComponent<Text>().text = hint.text;
			}

			if (param.type == DebugParam.ParamType.Bool)
			{
				param.toggle = AddChild(row, "Toggle").AddComponent<Toggle>();
				param.toggle.isOn = (bool)param.value;
				// FromString sets the value before the toggle, so its own change calls no SetParam.
				param.toggle.onValueChanged.AddListener(isOn =>
				{
					if ((bool)param.value != isOn)
					{
						SetParam(param.id, isOn.ToString());
					}
				});
				return;
			}

			DebugParam.ParamType type = param.type;
			bool isVector = type == DebugParam.ParamType.Vector2 || type == DebugParam.ParamType.Vector3 || type == DebugParam.ParamType.FloatRange || type == DebugParam.ParamType.IntRange;
			string text = param.value != null ? param.ToString() : string.Empty;
			string[] parts = isVector ? text.Split('_') : new string[] { text };

			param.input = AddInput(row, "Input", param, parts[0]);
			if (parts.Length > 1)
			{
				param.input2 = AddInput(row, "Input2", param, parts[1]);
			}
			if (parts.Length > 2)
			{
				param.input3 = AddInput(row, "Input3", param, parts[2]);
			}
		}

		InputField AddInput(GameObject row, string name, DebugParam param, string text)
		{
			InputField input = AddChild(row, name).AddComponent<InputField>();
			input.text = text;
			input.onEndEdit.AddListener(edited => SetParam(param.id, JoinInputs(param)));
			return input;
		}

		/// <summary>
		/// The inputs' texts in the param's string form, e.g. 1_2 for two inputs.
		/// </summary>
		string JoinInputs(DebugParam param)
		{
			string value = param.input.text;
			if (param.input2 != null)
			{
				value += "_" + param.input2.text;
			}
			if (param.input3 != null)
			{
				value += "_" + param.input3.text;
			}
			return value;
		}

		GameObject AddChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
