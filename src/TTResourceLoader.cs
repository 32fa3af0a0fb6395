/*
 * Singleton that loads prefabs, audio clips and data assets from Resources by adding fixed folder
 * prefixes to caller-given names. Some methods are instance methods and others static. A missing
 * asset comes back as null; only the segment and audio loaders log it.
 */
using UnityEngine;

namespace ObroVik
{
public class TTResourceLoader : Singleton<TTResourceLoader>
{
    /// <summary>
    /// Each prefix ends with a slash because names are appended by plain concatenation.
    /// </summary>
    static string shipPrefabFolder = "ShipModels/";
    static string segmentPrefabFolder = "Prefabs/Pickups/";
    static string bgTilePrefabFolder = "Backgrounds/";
    static string hudPrefabFolder = "Prefabs/Hud/";
    static string levelMusicFolder = "Sounds/Flipside_Music_and_SFX/All_music_96k/";
    static string obstacleFolder = "BaseModels/";

    static string pickupSequenceDataFolder = "Data/PickupSequences/";
    static string pickupSequenceLocalDataFolder = "Data/PickupSequencesLocal/";
    static string platformSectionsDataFolder = "Data/PlatformSections/";

    static string dataFolder = "Data/";

    /// <summary>
    /// Exposes the pickup sequence folders for code that builds paths itself.
    /// </summary>
    public static string PickupSequenceDataFolder { get { return pickupSequenceDataFolder; } }
    public static string PickupSequenceLocalDataFolder { get { return pickupSequenceLocalDataFolder; } }

    public GameObject GetShipPrefab(string prefabPath)
    {
        return Resources.Load<GameObject>(shipPrefabFolder + prefabPath);
    }

    public GameObject GetSegmentPrefab(string prefabPath)
    {
        GameObject prefab = Resources.Load<GameObject>(segmentPrefabFolder + prefabPath);
        if (prefab == null)
        {
            Debug.Log("Got null prefab for segment path: " + prefabPath);
        }
        return prefab;
    }

    public GameObject GetBgTilePrefab(string prefabPath)
    {
        return Resources.Load<GameObject>(bgTilePrefabFolder + prefabPath);
    }

    public static GameObject GetHudPrefab(string dataPath)
    {
        return Resources.Load<GameObject>(hudPrefabFolder + dataPath);
    }

    public static AudioClip GetAudioClip(string clipPath)
    {
        AudioClip clip =  Resources.Load<AudioClip>(levelMusicFolder + clipPath);
        if (clip == null)
        {
            Debug.Log("TTResourceLoader got null");
        }
        return clip;
    }
    /// <summary>
    /// Builds the name as part_station: part "A" and station "1" load "BaseModels/A_1".
    /// </summary>
    public static GameObject GetObstaclePrefab(string part, string station)
    {
        return Resources.Load<GameObject>(obstacleFolder + part + "_" + station);
    }

    /// <summary>
    /// Object here is UnityEngine.Object, so T can be any Unity asset type stored under Data.
    /// </summary>
    public static T GetData<T>(string dataPath) where T : Object
    {
        return Resources.Load<T>(dataFolder + dataPath);
    }
}
}
