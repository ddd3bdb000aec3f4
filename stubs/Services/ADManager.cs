// Stands in for ADManager, the ad network service the game calls.
// Every ad asked for is recorded in `requests` and logged; no ad is shown.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ad service stand-in. Entries of requests: "banner", "interstitial NAME", "native NAME",
/// "hide native", and "native icon" (asked through PluginManager).
/// </summary>
public class ADManager
{
    private static ADManager _instance;

    public static ADManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ADManager();
            }
            return _instance;
        }
    }

    /// <summary>The ads asked for, oldest first.</summary>
    public readonly List<string> requests = new List<string>();

    internal void Record(string request)
    {
        requests.Add(request);
        Debug.Log("ADManager: " + request);
    }

    public void Showbanner()
    {
        Record("banner");
    }

    public void ShowInterstitialVideoAd(string placement)
    {
        Record("interstitial " + placement);
    }

    /// <summary>
    /// A native ad for placement, in the screen area rect.
    /// </summary>
    public void ShowNativeAd2(string placement, Rect rect)
    {
        Record("native " + placement);
        Debug.Log("ADManager: native ad area x " + rect.x + " y " + rect.y + " width " + rect.width + " height " + rect.height);
    }

    public void HideNativeAd()
    {
        Record("hide native");
    }
}
