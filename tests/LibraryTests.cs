/*
 * Calls library code directly inside the Game scene that the shared InProcessGame fixture loaded
 * once: PlayerPrefs typed getters and setters, resource lookups, the FloorLine tile tools, and the
 * scene loader's events. The tests read and change live static state and scene objects, and those
 * changes remain for the other tests in the "In-process game" collection. Log lines are checked
 * through game.Capture, which returns whatever the action printed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace ObroVik.Tests
{
	[Collection("In-process game")]
	public class LibraryTests
	{
		readonly InProcessGame game;

		public LibraryTests(InProcessGame game) { this.game = game; }

		[Fact]
		public void PlayerPrefsKeepEachTypeAndDatesInTheirStringForm()
		{
			// GetDateTime must return this fallback both for a missing key and for a string it
			// cannot parse.
			DateTime fallback = new DateTime(2000, 1, 1);
			// The 450 milliseconds are there to show that they are dropped: the stored string
			// keeps only year to second, joined by underscores.
			TTPlayerPrefs.SetDateTime("Date", new DateTime(2026, 12, 13, 9, 5, 7, 450));
			TTPlayerPrefs.SetBool("Flag", true);
			TTPlayerPrefs.SetFloat("Number", 2.5f);
			// Month 13 gives a string in the date's stored form that is not a valid date.
			TTPlayerPrefs.SetString("Bad", "2026_13_1_0_0_0");

			Assert.Equal("2026_12_13_9_5_7", TTPlayerPrefs.GetString("Date"));
			Assert.Equal(new DateTime(2026, 12, 13, 9, 5, 7), TTPlayerPrefs.GetDateTime("Date", fallback));
			Assert.True(TTPlayerPrefs.GetBool("Flag"));
			Assert.Equal(2.5f, TTPlayerPrefs.GetFloat("Number"));
			Assert.Equal(5, TTPlayerPrefs.GetInt("Missing", 5));
			Assert.Equal(fallback, TTPlayerPrefs.GetDateTime("Missing", fallback));
			// The parse failure shows only as a log line, so the call runs inside Capture.
			string log = game.Capture(() => Assert.Equal(fallback, TTPlayerPrefs.GetDateTime("Bad", fallback)));
			Assert.Contains("GetDateTime Found illegalString: [2026_13_1_0_0_0]", log);
		}

		[Fact]
		public void ResourceLoaderGivesTheDataAssetsAndNullForWhatIsNotThere()
		{
			// These assets come from the Resources folder that the fixture passed to
			// EngineHost.Setup, so the checks read the actual data files.
			Assert.Contains(512, TTResourceLoader.GetData<ScriptableGeneralData>("GeneralData").scoreLineValues);
			Assert.NotEmpty(TTResourceLoader.GetData<ScriptableStatisticsData>("StatisticsData").achivCategories);
			ScriptablePSDKData psdkData = TTResourceLoader.GetData<ScriptablePSDKData>("PSDKData");
			// The first store item's IAP id must map back to the item id noads.
			Assert.Equal("noads", psdkData.GetItemIdOfIapId(psdkData.storeItems[0].iapId));
			Assert.Null(TTResourceLoader.GetData<ScriptableGeneralData>("Missing"));
			Assert.Null(TTResourceLoader.GetHudPrefab("Missing"));

			// Only these two lookups are captured, because the test checks their log lines; the
			// null lookups above are checked only for their result.
			string log = game.Capture(() =>
			{
				Assert.Null(TTResourceLoader.GetAudioClip("Missing"));
				Assert.Null(TTResourceLoader.Instance.GetSegmentPrefab("Missing"));
			});
			Assert.Contains("TTResourceLoader got null", log);
			Assert.Contains("Got null prefab for segment path: Missing", log);
		}

		[Fact]
		public void FloorLineToolsChainScaleAndRecolourItsTiles()
		{
			// This changes the prefab and the tiles of the scene's one FloorLine, and those
			// changes stay for later tests.
			FloorLine line = UnityEngine.Object.FindObjectOfType<FloorLine>();
			// A rising tile, so that scaling it moves its exit.
			line.floorTilePrefab.transform.Find("TileExit").localPosition = new Vector3(1, 0.5f, 0);

			// Adding two tiles is expected to leave three, named Tile_1 to Tile_3, each tile's
			// exit meeting the next tile's entrance within the tolerance of the == operator.
			game.Capture(() => line.AddTile(2));
			FloorTile[] tiles = line.GetComponentsInChildren<FloorTile>();
			Assert.Equal(new[] { "Tile_1", "Tile_2", "Tile_3" }, tiles.Select(t => t.name));
			Assert.True(tiles[0].GetExit() == tiles[1].GetEntrance() && tiles[1].GetExit() == tiles[2].GetEntrance());

			// The exit is saved before scaling so the test can show that the exit moved and that
			// the next tile followed it.
			Vector3 exitBefore = tiles[1].GetExit();
			game.Capture(() => line.ScaleTile(tiles[1], 2f));
			// ScaleTile changes only the given tile's y scale, giving 1, 2, 1.
			Assert.Equal(new[] { 1f, 2f, 1f }, tiles.Select(t => t.transform.localScale.y));
			Assert.True(tiles[1].GetExit() != exitBefore && tiles[1].GetExit() == tiles[2].GetEntrance());

			game.Capture(() => line.ScaleRecursiveTile(tiles[1], 3f));
			// ScaleRecursiveTile sets the given tile and every tile after it, giving 1, 3, 3.
			Assert.Equal(new[] { 1f, 3f, 3f }, tiles.Select(t => t.transform.localScale.y));
			Assert.True(tiles[1].GetExit() == tiles[2].GetEntrance());

			game.Frames(1);
			game.Capture(() =>
			{
				line.SetNormalColor(Color.red);
				line.SetComboColor(Color.blue);
			});
			// After both setters, each renderer shows the combo colour, blue, and each tile stores
			// both colours.
			Assert.All(tiles, t => Assert.Equal(Color.blue, t.GetComponent<SpriteRenderer>().color));
			Assert.All(tiles, t => Assert.Equal(Color.red, t.normalColor));
			Assert.All(tiles, t => Assert.Equal(Color.blue, t.comboColor));
		}

		[Fact]
		public void SceneLoaderAnnouncesTheLoadedSceneAsReadyThenVisible()
		{
			// The fixture's constructor already loaded Game, so its two events are recorded, Ready
			// before Visible.
			Assert.Equal(new[] { "Ready Game", "Visible Game" }, game.sceneEvents);

			// A transition in was asked for, and there is none to wait for.
			UnityEngine.SceneManagement.SceneManager.RegisterSceneBuilder("Empty", () => {});
			game.Capture(() =>
			{
				SceneLoader.LoadScene("Empty", false, false, true);
				game.Frames(60);
			});
			// Skip(2) leaves out the Game events, so exactly the two events for Empty must follow.
			Assert.Equal(new[] { "Ready Empty", "Visible Empty" }, game.sceneEvents.Skip(2));
		}
	}
}
