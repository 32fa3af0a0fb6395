/*
 * One bar of tiles whose height N is shown by activating the first N tiles. Normally each refresh
 * picks N at random in a range that widens by one on each side per call, up to the whole tile
 * count. After SetMaxValue or SetCenterValue, the range is pinned and N steps toward full or
 * middle height for a fixed number of rounds; random picks then resume from the pinned range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObroVik {
	public class SpectrumLine : TTBehaviour {

		public List<SpectrumTile> tiles = new List<SpectrumTile>();

		int index;
		string id;

		int maxValue;
		int centerValue;

		IntRange randomRange;
		int prevValue;
		int getToMaxRounds;
		int getToCenterRounds;
		int getToMaxRemainingRounds;
		int getToCenterRemainingRounds;

		public int PerfectIndicationQuickRounds {
			get {
				return getToMaxRounds * 2;
			}
		}

		public int NormalIndicationQuickRounds {
			get {
				return getToCenterRounds * 2;
			}
		}

		public float Width {
			get {
				return transform.localScale.x;
			}
		}

		public int NumTiles {
			get {
				return tiles.Count;
			}
		}

		public void Initialize(int _index) {

			index = _index;
			id = "FloorLine" + index;
			gameObject.name = id;

			transform.position = Vector3.zero;



			maxValue = tiles.Count;
			// Center rounds up for odd counts: 7 tiles give 4, and 8 tiles also give 4.
			centerValue = maxValue / 2;

			if (maxValue % 2 == 1) {
				++centerValue;
			}

			// Both round counts equal centerValue, so the quick-round properties return twice
			// that, e.g. 8 for 7 tiles.
			getToMaxRounds = centerValue;
			getToCenterRounds = centerValue;
			randomRange = new IntRange(0, maxValue);
		}

		public void Reposition(float distanceX) {
			Vector3 position = Vector3.zero;
			position.x = distanceX;
			transform.localPosition = position;
		}

		public void SetComboMode(bool isCombo) {

			foreach (SpectrumTile t in tiles) {
				t.SetComboMode(isCombo);
			}
		}

		public void SetValue(int value) {

			int counter = 0;
			foreach (SpectrumTile t in tiles) {
				t.gameObject.SetActive(counter < value);
				counter++;
			}
		}

		public void SetRandomValue() {
			
			// Pending center steps come before max steps, and each call uses up one round.
			if (getToCenterRemainingRounds > 0) {
				GetToCenter();
				return;
			}

			if (getToMaxRemainingRounds > 0) {
				GetToMax();
				return;
			}


			if (randomRange.max < maxValue) {
				randomRange.max++;
			}

			if (randomRange.min > 0) {
				randomRange.min--;
			}
			int value = randomRange.Random;
			SetValue(value);
			prevValue = value;
		}

		public void SetMaxValue() {

			randomRange.min = maxValue;
			randomRange.max = maxValue;
			getToMaxRemainingRounds = getToMaxRounds;
			GetToMax();
		}

		public void SetCenterValue() {

			randomRange.min = centerValue;
			randomRange.max = centerValue;
			getToCenterRemainingRounds = getToCenterRounds;
			GetToCenter();
		}

		public void GetToMax() {

			// Climbs two tiles per round and stops at maxValue: from 3 with 8 tiles it goes 5, 7,
			// 8, 8.
			prevValue += 2;

			if (prevValue > maxValue) {
				prevValue = maxValue;
			}

			SetValue(prevValue);
			getToMaxRemainingRounds--;
		}

		public void GetToCenter() {

			// Moves one tile per round toward centerValue and stays there once reached.
			if (prevValue > centerValue) {
				prevValue--;
			}

			if (prevValue < centerValue) {
				prevValue++;
			}

			SetValue(prevValue);
			getToCenterRemainingRounds--;
		}
	}
}
