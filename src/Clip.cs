using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// Rotates to a target angle, then raises catchEnd and calls onCatchEnd once the tween ends.
/// </summary>
public class Clip : MonoBehaviour
{
    public bool catchEnd = false;
    public UnityAction<Transform> onCatchEnd;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Catch(float angle)
    {
        // catchEnd is never reset, so after the first catch it stays true even while a later
        // rotation is still running.
        transform.DOLocalRotate(new Vector3(0, 0, angle), 1, RotateMode.Fast).OnComplete(() =>
        {
            catchEnd = true;
            if (onCatchEnd != null)
            {
                onCatchEnd(transform);
            }
        });
    }
}
