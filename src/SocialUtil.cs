/*
 * Persists the rating state in PlayerPrefs as 1/0 flags and a display counter.
 */
using UnityEngine;

public class SocialUtil
{
    private const string KeyRated = "SocialUtil_KeyRated";
    private const string KeyNeverRate = "SocialUtil_KeyNeverRate";
    private const string KeyRateDialogDisplayNum = "SocialUtil_KeyRateDialogDisplayNum";

    /// <summary>
    /// The rated flag is set as soon as the store page opens, whether or not a rating is actually
    /// left, so the prompt does not return.
    /// </summary>
    public static void Rate()
    {
        var url = "market://details?id=com.evbedex.topfree.merge.shoot.block.puzzle2048";
        Application.OpenURL(url);
        PlayerPrefs.SetInt(KeyRated, 1);
    }

    public static void NeverRate()
    {
        PlayerPrefs.SetInt(KeyNeverRate, 1);
    }

    public static bool IsNeverRate()
    {
        return PlayerPrefs.GetInt(KeyNeverRate, 0) == 1;
    }

    public static bool IsRated()
    {
        return PlayerPrefs.GetInt(KeyRated, 0) == 1;
    }

    public static int GetRateDialogDisplayNum()
    {
        return PlayerPrefs.GetInt(KeyRateDialogDisplayNum, 0);
    }

    public static void IncreaseRateDialogDisplayNum()
    {
        PlayerPrefs.SetInt(KeyRateDialogDisplayNum, GetRateDialogDisplayNum() + 1);
    }

    public static bool ShouldDisplayNeverRateBtn()
    {
        // True at counts 0, 3 and 6; MenuRateCtrl increments first, so in practice it is every
        // third showing.
        return GetRateDialogDisplayNum() % 3 == 0;
    }
}
