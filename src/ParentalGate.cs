using System;
using UnityEngine;

/// <summary>
/// A check that a parent is present before the app leaves for a store page; its owner listens to
/// the two answers.
/// </summary>
public class ParentalGate : MonoBehaviour
{
    public event Action onParentAgree;
    public event Action onParentNotAgree;
}
