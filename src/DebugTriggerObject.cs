/*
 * Binds a child Toggle to activateObject: the toggle starts out matching whether the object is
 * active in the hierarchy, and each change turns the object on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugTriggerObject : MonoBehaviour {

	public GameObject activateObject;

	Toggle toggle;

	void Awake() {

		toggle = GetComponentInChildren<Toggle>();

		toggle.onValueChanged.AddListener(OnToggleValueChanged);
		toggle.isOn = activateObject.activeInHierarchy;
	}

	void OnDestroy() {
		toggle.onValueChanged.RemoveAllListeners();
	}

	void OnToggleValueChanged(bool val) {
		
		activateObject.SetActive(val);
	}
}
