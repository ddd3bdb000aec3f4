using System.Reflection;
using UnityEngine;

/// <summary>
/// Makes a sprite with a collider tappable: a press and release on its collider, while this
/// component is enabled, calls the method named handler on target with this SpriteTouch.
/// </summary>
public class SpriteTouch : MonoBehaviour
{
    public MonoBehaviour target;
    public string handler;

    private bool pressed;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            pressed = IsTouched();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (pressed && IsTouched())
            {
                MethodInfo method = target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method.Invoke(target, new object[] { this });
            }
            pressed = false;
        }
    }

    void OnDisable()
    {
        pressed = false;
    }

    private bool IsTouched()
    {
        Collider2D collider = GetComponent<Collider2D>();
        Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return collider != null && collider.enabled && collider.OverlapPoint(point);
    }
}
