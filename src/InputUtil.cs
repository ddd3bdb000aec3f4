using UnityEngine.EventSystems;

public static class InputUtil
{
    /// <summary>
    /// True while the pointer is over a UI element that takes raycasts, such as a button.
    /// </summary>
    public static bool CheckMouseOnUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }
}
