/*
 * One floor tile: InitPosition aligns it by its TileEntrance and TileExit children. The color
 * methods tint its sprite renderers, or in light mode swap two GameObjects instead. Renderers are
 * collected in Start, so color calls made earlier store the color but tint nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObroVik
{
	public class FloorTile : MonoBehaviour
	{
		public int index = 0;
		public Color normalColor;
		public Color comboColor;
		bool isCombo = false;
		public GameObject lightModeNormalGO;
		public GameObject lightModeComboGO;
		List<SpriteRenderer> tileSRs = new List<SpriteRenderer>();

		void Start()
		{
			foreach(var tileSR in GetComponentsInChildren<SpriteRenderer>())
			{
				tileSRs.Add(tileSR);
			}
		}

		public Vector3 GetEntrance()
		{
			return this.transform.Find("TileEntrance").position;
		}

		public Vector3 GetExit()
		{
			return this.transform.Find("TileExit").position;
		}

		/// <summary>
		/// Resets rotation, snaps to the parent's position and applies a non-zero scaleY. It then
		/// shifts by previous exit minus own entrance: an exit at (4,1,0) and an entrance at
		/// (1,0,0) move the tile by (3,1,0). A first tile stays at the parent.
		/// </summary>
		public void InitPosition(FloorTile prevTile, float scaleY)
		{
			transform.localEulerAngles = Vector3.zero;
			transform.position = transform.parent.position;
			if(scaleY != 0f)
			{
				var scale = transform.localScale;
				scale.y = scaleY;
				transform.localScale = scale;
			}

			var isFirstTile = prevTile == null;
			if(!isFirstTile)
			{
				var prevTileExit = prevTile.GetExit();
			

				var myPos = transform.position;

				var mySelfEntrance = transform.Find("TileEntrance").position;

				myPos.x += prevTileExit.x - mySelfEntrance.x;
				myPos.y += prevTileExit.y - mySelfEntrance.y;
				myPos.z += prevTileExit.z - mySelfEntrance.z;

				transform.position = myPos;
			}

		}

		public void SetComboMode(bool isCombo)
		{
			if(PerformanceLevelController.isLightMode)
			{
				lightModeNormalGO.SetActive(!isCombo);
				lightModeComboGO.SetActive(isCombo);
				return;
			}

			foreach(var tileSR in tileSRs)
			{
				tileSR.color = isCombo ? comboColor : normalColor;
			}
		}

		public void SetNormalColor(Color clr)
		{
			// The stored color is what SetComboMode applies later, including in light mode, where
			// nothing is tinted now.
			normalColor = clr;
			if (PerformanceLevelController.isLightMode) { return;
			}

			foreach(var tileSR in tileSRs)
			{
				tileSR.color = clr;
			}
		}

		public void SetComboColor(Color clr)
		{
			this.comboColor = clr;
			if (PerformanceLevelController.isLightMode) { return; }
			
			foreach(var tileSR in tileSRs)
			{
				tileSR.color = clr;
			}
		}
	}

}
