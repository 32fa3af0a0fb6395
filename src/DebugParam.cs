/*
 * Wraps one debug-tunable field. The constructor maps the field's type to a ParamType and keeps
 * the starting value as the default. UI controls attached from outside display the value.
 * FromString parses a string into value and writes it to the matching input fields or toggle.
 * ToString and ToDefaultString give the underscore-joined form for vectors and ranges. The three
 * field attributes carry nothing beyond an optional text string.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObroVik {
	[AttributeUsage(AttributeTargets.Field)]
	public class DebugHideAttribute : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public class DebugHintAttribute : Attribute {
		public readonly string text;
		public DebugHintAttribute(string value) {
			text = value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class DebugTextAttribute : Attribute {
		public readonly string text;
		public DebugTextAttribute(string value) {
			text = value;
		}
	}

	public class DebugParam {

		/// <summary>
		/// Other covers any type the constructor does not match; such values are set and shown as
		/// plain strings.
		/// </summary>
		public enum ParamType { Int, Float, Bool, String, Vector2, Vector3, FloatRange, IntRange, Other }

		/// <summary>
		/// Starting with an empty delegate lets NotifyUpdate invoke the event with no subscribers
		/// and no null check.
		/// </summary>
		public event Action OnUpdate = delegate {};

		public string id;
		public ParamType type;

		public object defaultValue;
		public object value;

		/// <summary>
		/// input, input2 and input3 hold the x, y, z or min, max components; FromString writes them
		/// without null checks, so the ones its type needs must be assigned first.
		/// </summary>
		public InputField input;
		public InputField input2;
		public InputField input3;
		public Toggle toggle;


		/// <summary>
		/// Types are compared exactly, so for example a float? field becomes Other.
		/// </summary>
		public DebugParam(string fieldId, Type fieldType, object fieldValue) {

			id = fieldId;

			if (fieldType == typeof(float)) {
				type = ParamType.Float;
			} else if (fieldType == typeof(int)) {
				type = ParamType.Int;
			} else if (fieldType == typeof(bool)) {
				type = ParamType.Bool;
			} else if (fieldType == typeof(string)) {
				type = ParamType.String;
			} else if (fieldType == typeof(Vector2)) {
				type = ParamType.Vector2;
			} else if (fieldType == typeof(Vector3)) {
				type = ParamType.Vector3;
			} else if (fieldType == typeof(FloatRange)) {
				type = ParamType.FloatRange;
			} else if (fieldType == typeof(IntRange)) {
				type = ParamType.IntRange;
			} else {
				type = ParamType.Other;
			}

			defaultValue = fieldValue;
			value = defaultValue;
		}

		public void NotifyUpdate() {
			OnUpdate();
		}

		/// <summary>
		/// For the numeric and Bool types, a malformed string throws from Parse before value is
		/// changed.
		/// </summary>
		public void FromString(string newValue) {

			switch (type) {
			case ParamType.Float:
				value = float.Parse(newValue);
				input.text = newValue;
				break;

			case ParamType.Int:
				value = int.Parse(newValue);
				input.text = newValue;
				break;

			case ParamType.Bool:
				value = bool.Parse(newValue);
				toggle.isOn = (bool)value;
				break;

			case ParamType.Vector2:
				value = newValue.PlayerPrefToVector2();
				// The parsed components are written back, so the fields show numbers rather than
				// the raw string.
				input.text = ((Vector2)value).x.ToString();
				input2.text = ((Vector2)value).y.ToString();
				break;

			case ParamType.Vector3:
				value = newValue.PlayerPrefToVector3();
				Debug.Log("SetValue: " + id + "=" + newValue + " value=" + value);
				input.text = ((Vector3)value).x.ToString();
				input2.text = ((Vector3)value).y.ToString();
				input3.text = ((Vector3)value).z.ToString();
				break;

			case ParamType.FloatRange:
				Vector2 range = newValue.PlayerPrefToVector2();
				value = new FloatRange(range.x, range.y);
				input.text = ((FloatRange)value).min.ToString();
				input2.text = ((FloatRange)value).max.ToString();
				break;

			case ParamType.IntRange:
				Vector2 intRange = newValue.PlayerPrefToVector2();
				// Both components are read as floats and cast to int, which truncates toward zero:
				// 2.7 becomes 2 and -1.5 becomes -1.
				value = new IntRange((int)intRange.x, (int)intRange.y);
				input.text = ((IntRange)value).min.ToString();
				input2.text = ((IntRange)value).max.ToString();
				break;

			default:
				value = newValue;
				input.text = newValue;
				break;
			}
		}

		/// <summary>
		/// Vectors and ranges are joined with underscores, e.g. a Vector3 (1, 2.5, 0) gives
		/// "1_2.5_0"; other types use the value's own ToString.
		/// </summary>
		public override string ToString() {

			if (type == ParamType.Vector2) {
				return ((Vector2)value).x + "_" + ((Vector2)value).y;
			}

			if (type == ParamType.Vector3) {
				return ((Vector3)value).x + "_" + ((Vector3)value).y + "_" + ((Vector3)value).z;
			}

			if (type == ParamType.FloatRange) {
				return ((FloatRange)value).min + "_" + ((FloatRange)value).max;
			}

			if (type == ParamType.IntRange) {
				return ((IntRange)value).min + "_" + ((IntRange)value).max;
			}

			return value.ToString();
		}

		public string ToDefaultString() {

			if (type == ParamType.Vector2) {
				return ((Vector2)defaultValue).x + "_" + ((Vector2)defaultValue).y;
			}

			if (type == ParamType.Vector3) {
				return ((Vector3)defaultValue).x + "_" + ((Vector3)defaultValue).y + "_" + ((Vector3)defaultValue).z;
			}

			if (type == ParamType.FloatRange) {
				return ((FloatRange)defaultValue).min + "_" + ((FloatRange)defaultValue).max;
			}

			if (type == ParamType.IntRange) {
				return ((IntRange)defaultValue).min + "_" + ((IntRange)defaultValue).max;
			}

			return defaultValue.ToString();
		}

		/// <summary>
		/// Refreshes one control: the toggle for Bool when present, otherwise input when present;
		/// input2 and input3 are left as they are.
		/// </summary>
		public void Reset() {
			value = defaultValue;

			if (type == ParamType.Bool && toggle != null) {
				toggle.isOn = (bool)value;
			} else if (input != null) {
				input.text = value.ToString();
			}
		}

		public string ToLogString() {
			return id + " [" + type + "] = " + value.ToString();
		}
	}
}
