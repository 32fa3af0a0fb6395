/*
 * Builds a centred row of FloorLine instances under linesParent. While a run is playing, it moves
 * that parent by a parallax fraction of the camera's horizontal movement and keeps both light rigs
 * at the camera x. StartPassive must run first: it builds the row once and sets isInitialized,
 * which Update checks. The queue keeps lines in layout order; RepositionLastLine moves the front
 * line one row length forward and to the back, and InitPositions lays the queue out again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObroVik
{
	public class FloorManager : TTBehaviour
	{
		public GameObject floorLineNormalPrefab;
		public GameObject floorLineLightPrefab;
		GameObject floorLinePrefab;
		Vector3 startPosition;
		public Transform cameraTransform;
		public Transform normalLightsTransform;
		public Transform comboLightsTransform;
		Vector3 normalLightsStartPosition;
		Vector3 comboLightsStartPosition;

		int lastIndex;

		public float floorWidth = 40f;
		int activeLines = 20;
		float lineInterval = 2f;
		Queue<FloorLine> lines = new Queue<FloorLine>();
		float firstPositionX;
		float nextXForLineReposition;
		public Transform linesParent;

		float prevCameraX;
		private float paralaxOffset;
		public float paralaxSpeed = 0.5f;
		private float paralaxIntervalReset;
		bool landmarksMovedInLastRun = true;
		bool isInitialized = false;
		bool lightMode = false;
		bool floorCreated = false;

		public void StartPassive()
		{
			if(floorCreated)
				return;

			floorCreated = true;
			lightMode = PerformanceLevelController.isLightMode;
			floorLinePrefab = lightMode ? floorLineLightPrefab : floorLineNormalPrefab;
			startPosition = linesParent.position;


			lineInterval = floorLinePrefab.GetComponent<FloorLine>().Width;
			// With floorWidth 40 and a line width of 2 this gives 20 lines and firstPositionX -20,
			// so lines sit at -20, -18, ... 18. The cast truncates, so a width of 3 gives 13
			// lines.
			activeLines = (int)(floorWidth/lineInterval);
			Debug.Log("Creating floor: width=" + floorWidth + " lines=" + activeLines + " interval=" + lineInterval);
			firstPositionX = lineInterval*activeLines*-0.5f;

			for(int i = 1; i < activeLines+1; i++)
			{
				CreateAndPlaceFloorLine();
			}
			InitPositions();

			normalLightsStartPosition = normalLightsTransform.position;
			comboLightsStartPosition = comboLightsTransform.position;

			// The parallax jump is one line spacing in light mode and five otherwise, so it is
			// always a whole number of spacings.
			paralaxIntervalReset = lightMode ? lineInterval : lineInterval*5f;
			prevCameraX = cameraTransform.position.x;

			Debug.Log("Paralax: speed=" + paralaxSpeed + " reset=" + paralaxIntervalReset + " lineInterval=" + lineInterval);
			isInitialized = true;
		}

		void Update()
		{
			if(!isInitialized || !IsPlaying()) { return; }

			var pos = normalLightsTransform.position;
			pos.x = cameraTransform.position.x;
			normalLightsTransform.position = pos;

			pos = comboLightsTransform.position;
			pos.x = cameraTransform.position.x;
			comboLightsTransform.position = pos;

			var diffX = cameraTransform.position.x - prevCameraX;

			// Forward movement, and backward steps smaller than 0.005, apply parallax. A larger
			// backward move is skipped, though prevCameraX still updates below.
			if(diffX > -0.005)
			{
				var paralaxForX = diffX * paralaxSpeed;
				paralaxOffset += paralaxForX;
				var linePos = linesParent.position;
				
				// Example: speed 0.5, reset 10, offset 9.8 and a camera step of 0.6 give a step of
				// 0.3 and an offset of 10.1. The parent then moves 10.3 and the offset drops to
				// 0.1.
				if(paralaxOffset >= paralaxIntervalReset)
				{
					linePos.x += paralaxForX;
					linePos.x += paralaxIntervalReset;
					paralaxOffset -= paralaxIntervalReset;
				}
				else
				{
					linePos.x += paralaxForX;
				}

				linesParent.position = linePos;
			}

			prevCameraX = cameraTransform.position.x;
		}

		public void CreateAndPlaceFloorLine()
		{
			lastIndex++;
			var lineGO = Instantiate(floorLinePrefab, Vector3.zero, Quaternion.identity);
			lineGO.transform.SetParent(linesParent, false);
			var floorLine = lineGO.GetComponent<FloorLine>();
			floorLine.Initialize(lastIndex, this);
			lines.Enqueue(floorLine);
		}

		public void RepositionLastLine()
		{
			landmarksMovedInLastRun = true;
			var firstLine = lines.Dequeue();
			lines.Enqueue(firstLine);
			// With 20 lines of width 2, a line at -20 moves to 20, the slot after the line at 18.
			var x = firstLine.transform.localPosition.x + activeLines*lineInterval;
			firstLine.Reposition(x);
		}


		public void InitPositions()
		{
			lastIndex = activeLines;
			// landmarksMovedInLastRun starts true, so the first call from StartPassive always lays
			// the row out; later calls do so only after RepositionLastLine.
			if(landmarksMovedInLastRun)
			{
				List<FloorLine> linesList = new List<FloorLine>();
				while(lines.Count > 0)
				{
					linesList.Add(lines.Dequeue());
				}
				linesList.OrderBy(l => l.index);

				var counter = 0;
				foreach(var l in linesList)
				{
					lines.Enqueue(l);
					var x = firstPositionX + counter*lineInterval;
					l.Reposition(x);
					counter ++;
				}
				linesList.Clear();
			}
			landmarksMovedInLastRun = false;
			
		}

		public override void OnRunEnter()
		{
			InitPositions();
			nextXForLineReposition = lineInterval;
			paralaxOffset = 0;
			// Resetting prevCameraX stops the first Update from treating a camera jump between
			// runs as movement.
			prevCameraX = cameraTransform.position.x;
		}

		public override void OnRunExit()
		{
			linesParent.position = startPosition;
			normalLightsTransform.position = normalLightsStartPosition;
			comboLightsTransform.position = comboLightsStartPosition;
			InitPositions();
		}


		public void SetComboMode(bool isCombo)
		{
			foreach(var line in lines)
			{
				line.SetComboMode(isCombo);
			}
			normalLightsTransform.gameObject.SetActive(!isCombo);
			comboLightsTransform.gameObject.SetActive(isCombo);
		}
			
	}
}
