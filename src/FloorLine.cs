/*
 * Holds one strip of floor tiles and lays them end to end, each tile placed by
 * FloorTile.InitPosition so its entrance meets the previous tile's exit. Width, measured between
 * the two edge markers, is what FloorManager uses as line spacing. Most methods re-read the child
 * FloorTile components first, so the list includes tiles added by AddTile or already in the
 * prefab; SetComboMode uses the list as last read. Re-chaining walks tiles in hierarchy order, so
 * that order has to match index order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace ObroVik
{
	public class FloorLine : TTBehaviour
	{
		public GameObject floorTilePrefab;

		public int index = 1;
		public string id;
		public int numTiles = 20;
		public GameObject leftEdge;
		public GameObject rightEdge;
		private FloorManager _floorManager;
		List<FloorTile> tiles = new List<FloorTile>();

		public float Width
		{
			get { return rightEdge.transform.position.x - leftEdge.transform.position.x; }
		}

		public void Initialize(int _index, FloorManager manager)
		{
			index = _index;
			id = "FloorLine"+index;
			gameObject.name = id;

			_floorManager = manager;
			transform.position = Vector3.zero;

		
			tiles = GetComponentsInChildren<FloorTile>().ToList<FloorTile>();

		}

		public void Reposition(float distanceX)
		{
			var pos = Vector3.zero;
			pos.x = distanceX;
			transform.localPosition = pos;
		}

		public void AddTile(int tilesCount)
		{
			tiles = GetComponentsInChildren<FloorTile>().ToList<FloorTile>();
			Debug.Log("Found tiles: "+ tiles.Count());
			// With no tiles, the first new tile is placed at the parent with scale 1 and index 1.
			var prevTile = tiles.Count() == 0 ? null : tiles.Last();
			var nextPos = prevTile == null ? Vector3.zero : prevTile.GetExit();

			var lastIndex = prevTile == null ? 0 : prevTile.index;

			for(var i = 0; i < tilesCount; i ++)
			{
				Debug.Log("Create tile #" + i);
				var tileGO = Instantiate(floorTilePrefab, nextPos, Quaternion.identity);
				tileGO.transform.SetParent(transform, false);
				tileGO.transform.eulerAngles = Vector3.zero;
				tileGO.transform.localPosition = Vector3.zero;
				var tile = tileGO.GetComponent<FloorTile>();
				tiles.Add(tile);
				// Numbering continues from the last tile: if it has index 5, adding 3 gives
				// indices 6, 7 and 8, named Tile_6 to Tile_8.
				tile.index = ++lastIndex;

				var scaleY = prevTile == null ? 1f : prevTile.transform.localScale.y;

				// The final position comes from InitPosition, which snaps to the parent and then
				// moves the entrance onto the previous exit; the instantiation position does not
				// decide it.
				tile.InitPosition(prevTile, scaleY);
				tileGO.name = "Tile_" + lastIndex;

				prevTile = tile;
				nextPos = prevTile.GetExit();
			}


		}

		public void ScaleTile(FloorTile tileToScale, float scaleY = 0f)
		{
			tiles = GetComponentsInChildren<FloorTile>().ToList<FloorTile>();
			Debug.Log("Found tiles: "+ tiles.Count());
			// Tiles below the target keep their place but still become prevTile, so the target
			// attaches to the last of them. The target takes scaleY (0 keeps its scale) and every
			// later tile is re-chained with its own scale.
			var scaleIndex = tileToScale.index;
			FloorTile prevTile = null;
			foreach(var tile in tiles)
			{
				if(tile.index < scaleIndex)
				{
					// no need for scaling
				}
				else if(tile.index == scaleIndex)
				{
					tile.InitPosition(prevTile, scaleY);
				}
				else
				{
					tile.InitPosition(prevTile, 0f);
				}

				prevTile = tile;
			}
		}

		public void ScaleRecursiveTile(FloorTile tileToScale, float scaleY = 0f)
		{
			tiles = GetComponentsInChildren<FloorTile>().ToList<FloorTile>();
			Debug.Log("Found tiles: "+ tiles.Count());
			// Unlike ScaleTile, the target and every later tile all take scaleY.
			var scaleIndex = tileToScale.index;
			FloorTile prevTile = null;
			foreach(var tile in tiles)
			{
				if(tile.index < scaleIndex)
				{
					// no need for scaling
				}
				else
				{
					tile.InitPosition(prevTile, scaleY);
				}

				prevTile = tile;
			}
		}

		public void SetNormalColor(Color clr)
		{
			tiles = GetComponentsInChildren<FloorTile>().ToList<FloorTile>();
			Debug.Log("Found tiles: "+ tiles.Count());

			foreach(var tile in tiles)
			{
				tile.SetNormalColor(clr);
			}
		}

		public void SetComboColor(Color clr)
		{
			tiles = GetComponentsInChildren<FloorTile>().ToList<FloorTile>();
			Debug.Log("Found tiles: "+ tiles.Count());

			foreach(var tile in tiles)
			{
				tile.SetComboColor(clr);
			}
		}

		public void SetComboMode(bool isCombo)
		{
			foreach(var tile in tiles)
			{
				tile.SetComboMode(isCombo);
			}
		}
			
	}
}
