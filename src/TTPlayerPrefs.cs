/*
 * Thin wrapper over Unity PlayerPrefs that saves after every write. Bools are stored as the ints 1
 * and 0. DateTime values are stored as a string of six underscore-separated fields and parsed back
 * with a fallback.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ObroVik
{
public class TTPlayerPrefs
{
    public static void SetInt(string name, int value)
    {
        PlayerPrefs.SetInt(name, value);
        // Saving on each set writes to storage at every call, so values survive a crash.
        PlayerPrefs.Save();
    }

    public static void SetFloat(string name, float value)
    {
        PlayerPrefs.SetFloat(name, value);
        PlayerPrefs.Save();
    }

    public static void SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static void SetString(string name, string value)
    {
        PlayerPrefs.SetString(name, value);
        PlayerPrefs.Save();
    }
    public static void SetDateTime(string name, DateTime value)
    {
        // Fields are written without zero padding and milliseconds are dropped.
        string valueStr = string.Empty + value.Year + "_" + value.Month + "_" + value.Day + "_" + value.Hour + "_" + value.Minute + "_" + value.Second;
        PlayerPrefs.SetString(name, valueStr);
        PlayerPrefs.Save();
    }
  

    public static int GetInt(string name, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(name, defaultValue);
    }

    public static float GetFloat(string name, float defaultValue = 0)
    {
        return PlayerPrefs.GetFloat(name, defaultValue);
    }

    public static bool GetBool(string name, bool defaultValue = false)
    {
        // Any nonzero stored int reads as true.
        return PlayerPrefs.GetInt(name, defaultValue ? 1 : 0) != 0;
    }

    public static string GetString(string name, string defaultValue = "")
    {
        return PlayerPrefs.GetString(name, defaultValue);
    }

    /// <summary>
    /// Returns the given fallback when the key is missing or the string does not split into six
    /// parts. It also returns it when a part fails to parse or the numbers form no valid date.
    /// </summary>
    public static DateTime GetDateTime(string name, DateTime value)
    {
        string valueStr = PlayerPrefs.GetString(name, string.Empty);
        var info = valueStr.Split('_');
        if (info.Length != 6)
        {
            return value;
        }

        try
        {
            var numberValues = info.Select(x => int.Parse(x)).ToArray();
            return new DateTime(numberValues[0], numberValues[1], numberValues[2], numberValues[3], numberValues[4], numberValues[5], 0);
        }
        catch (Exception ex)
        {
            Debug.Log("TTPlayerPrefs GetDateTime Found illegalString: [" + valueStr + "] ex=" + ex.Message);
        }

        return value;
    }

    public static void DeleteAll()
    {
        // Unlike the setters, this does not call Save.
        PlayerPrefs.DeleteAll();
    }
}
}
