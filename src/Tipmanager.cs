using UnityEngine;

/// <summary>
/// Shows a pointing hand at a world position for a few seconds: pressing there (click tip) or
/// sliding from one place to another (move tip). One tip shows at a time; it belongs to the scene
/// it was shown in.
/// </summary>
public class Tipmanager : MonoBehaviour
{
    private const float showTime = 3f;

    private static Tipmanager _instance;

    public static Tipmanager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("Tipmanager").AddComponent<Tipmanager>();
            }
            return _instance;
        }
    }

    private Transform tip;
    private Vector3 from;
    private Vector3 to;
    private bool moving;
    private float timer;

    public void ShowClickTip(Vector3 position)
    {
        Show(position, position, false);
    }

    /// <summary>
    /// The hand slides up from position.
    /// </summary>
    public void ShowMoveTip(Vector3 position)
    {
        Show(position, position + new Vector3(0, 2, 0), true);
    }

    public void ShowMoveTip(Vector3 start, Vector3 end)
    {
        Show(start, end, true);
    }

    private void Show(Vector3 start, Vector3 end, bool move)
    {
        if (tip == null)
        {
            tip = new GameObject("tip").transform;
            tip.SetParent(transform, false);
            SpriteRenderer hand = tip.gameObject.AddComponent<SpriteRenderer>();
            hand.sprite = Resources.Load<Sprite>("Image/Tip/hand");
            hand.sortingOrder = 100;
        }
        from = start;
        to = end;
        moving = move;
        timer = 0;
        tip.position = start;
        tip.localScale = Vector3.one;
        tip.gameObject.SetActive(true);
    }

    void Update()
    {
        if (tip == null || !tip.gameObject.activeSelf)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timer >= showTime)
        {
            tip.gameObject.SetActive(false);
        }
        else if (moving)
        {
            // One slide a second.
            tip.position = Vector3.Lerp(from, to, timer % 1f);
        }
        else
        {
            // Two presses a second.
            tip.localScale = Vector3.one * (1f - 0.2f * Mathf.PingPong(timer * 4f, 1f));
        }
    }
}
