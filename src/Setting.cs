/*
 * Stores the best score and the play count in PlayerPrefs, with 0 as the default for both, along
 * with the thresholds that gate ads and the rate prompt.
 */
using UnityEngine;

public static class Setting
{
    public const string PackageName = "com.evbedex.topfree.merge.shoot.block.puzzle2048";
    public const int PlayCountToShowAds = 3;
    public const int PlayCountToRate = 10;

    private const string KeyRecord = "Setting_KeyRecord";
    private const string KeyPlayCount = "Setting_KeyPlayCount";


    public static int GetRecord()
    {
        return PlayerPrefs.GetInt(KeyRecord, 0);
    }

    /// <summary>
    /// Overwrites without comparing, so callers must check that the new value beats the old record.
    /// </summary>
    public static void SetRecord(int val)
    {
        PlayerPrefs.SetInt(KeyRecord, val);
    }

    public static void SetPlayCount(int value)
    {
        PlayerPrefs.SetInt(KeyPlayCount, value);
    }

    public static int GetPlayCount()
    {
        return PlayerPrefs.GetInt(KeyPlayCount, 0);
    }
    public static void IncreasePlayCount()
    {
        SetPlayCount(GetPlayCount() + 1);
    }

    /// <summary>
    /// The test is strictly greater, so ads become eligible from the 4th counted play.
    /// </summary>
    public static bool IsEnoughPlayToShowAds()
    {
        return GetPlayCount() > PlayCountToShowAds;
    }

}
