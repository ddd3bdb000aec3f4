// Stands in for IapManager, the in-app purchase service, and the store it asks.
// The store answers that nothing was bought, unless a test first calls StoreRecordsPurchase.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-app purchase stand-in.
/// </summary>
public class IapManager
{
    private static IapManager _instance;

    public static IapManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IapManager();
            }
            return _instance;
        }
    }

    // What the store stand-in knows was bought; empty unless a test says otherwise.
    private readonly List<string> storePurchases = new List<string>();

    /// <summary>The product ids the store answered as bought at the last CheckIAP.</summary>
    public readonly List<string> bought = new List<string>();

    /// <summary>
    /// Asks the store which products were bought and keeps its answer in bought.
    /// </summary>
    public void CheckIAP()
    {
        bought.Clear();
        bought.AddRange(storePurchases);
        if (bought.Count == 0)
        {
            Debug.Log("IapManager: the store answers that nothing was bought");
        }
        else
        {
            Debug.Log("IapManager: the store answers bought: " + string.Join(", ", bought));
        }
    }

    /// <summary>
    /// For tests only: the store will answer that iapId was bought from the next CheckIAP on.
    /// </summary>
    public void StoreRecordsPurchase(string iapId)
    {
        if (!storePurchases.Contains(iapId))
        {
            storePurchases.Add(iapId);
        }
    }
}
