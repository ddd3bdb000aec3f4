// Stands in for AnalyAdapter, the analytics and store adapter; here only its store rating.
// rateus() stands for the store's rating page, which reports success at once.
using UnityEngine;

/// <summary>
/// Store rating stand-in.
/// </summary>
public class AnalyAdapter
{
    private static AnalyAdapter _instance;

    public static AnalyAdapter getInstance()
    {
        if (_instance == null)
        {
            _instance = new AnalyAdapter();
        }
        return _instance;
    }

    /// <summary>
    /// Asks the store to rate the app; ends by raising PluginManager.Instance.OnRateusSuccedEvent.
    /// </summary>
    public void rateus()
    {
        Debug.Log("AnalyAdapter: rate us asked of the store");
        PluginManager.Instance.RaiseRateusSucceed();
    }
}
