// Stands in for PluginManager, the native plugin bridge (ads and store rating callbacks).
// The icon ad asked for is recorded with ADManager; the rating event is raised by AnalyAdapter.
using UnityEngine;

/// <summary>
/// Native plugin bridge stand-in.
/// </summary>
public class PluginManager
{
    private static PluginManager _instance;

    public static PluginManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PluginManager();
            }
            return _instance;
        }
    }

    /// <summary>Raised when the store reports that the user rated the app.</summary>
    public event System.Action OnRateusSuccedEvent;

    public void ShowNativeIconAd()
    {
        ADManager.instance.Record("native icon");
    }

    internal void RaiseRateusSucceed()
    {
        Debug.Log("PluginManager: rate us succeeded");
        System.Action handlers = OnRateusSuccedEvent;
        if (handlers != null)
        {
            handlers();
        }
    }
}
