using System;
using UnityEngine;

/// <summary>
/// A check that a parent is present before the app leaves for a store page; its owner listens to
/// the two answers.
/// </summary>
public class ParentalGate : MonoBehaviour
{
    public Action onParentAgree;
    public Action onParentNotAgree;
}
