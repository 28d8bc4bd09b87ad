using UnityEngine;

/// <summary>
/// The game has no call that buys anything, so ads are never removed in a real run; only a test
/// marks them bought.
/// </summary>
public class Purchaser : MonoBehaviour
{
    public static Purchaser Instance { get; private set; }

    /// <summary>
    /// The payload of the PurchaseFinish event.
    /// </summary>
    public class PurchaseFinishEventData
    {
        public bool success;
    }

    private bool isBoughtRemoveAds;

    void Awake() {
        Instance = this;
    }

    public bool IsBoughtRemoveAds() {
        return isBoughtRemoveAds;
    }

    internal void SetBoughtRemoveAdsForTest(bool bought) {
        isBoughtRemoveAds = bought;
    }
}
