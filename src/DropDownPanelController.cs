/*
 * Forwards a dropdown choice to the debug manager: the parameter name is the GameObject's name
 * minus "DropListPanel", and it is cleared before being set to the selected option's text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObroVik {
	public class DropDownPanelController : TTBehaviour {

		public void ValueChanged(int index) {
			
			string paramName = gameObject.name.Replace("DropListPanel", string.Empty);
			debugManager.SetParam(paramName, string.Empty);

			Dropdown dropdown = transform.Find("Dropdown").gameObject.GetComponent<Dropdown>();

			debugManager.SetParam(paramName, dropdown.options[index].text);
		}
	}
}
