/*
 * Maps points in both directions between a rectangle, given by its lower-left and upper-right
 * corners, and a pixel grid of a given size, and picks random UI positions near the screen centre.
 * No method keeps any state.
 */
using UnityEngine;

/// <summary>
/// 坐标转换类
/// </summary>
public class CoordinateTransform
{

  /// <summary>
  /// 将屏幕坐标转换为像素坐标
  /// </summary>
  /// <param name="ScreenPoint">屏幕坐标</param>
  /// <param name="Screenleftdown">屏幕左下的坐标</param>
  /// <param name="Screenrightup">屏幕右上的坐标</param>
  /// <param name="ScreenSize">屏幕宽度、高度</param>
  public Vector2 TransformScreenToPixelPos(Vector3 ScreenPoint, Vector3 Screenleftdown, Vector3 Screenrightup,
    Vector2 ScreenSize)
  {
    Vector2 ret = Vector2.zero;
    // Each axis is normalised to 0..1 across the corners, then scaled by the size: corners (0,0)
    // and (10,5) with size (1920,1080) map (5,2.5) to (960,540); equal corners on an axis divide
    // by zero.
    ret.x = (ScreenPoint.x - Screenleftdown.x) / (Screenrightup.x - Screenleftdown.x) * ScreenSize.x;
    ret.y = (ScreenPoint.y - Screenleftdown.y) / (Screenrightup.y - Screenleftdown.y) * ScreenSize.y;

    return ret;
  }

  public Vector2 RandomGenerateUIPos(RectTransform MainCanvas, RectTransform parent)
  {
    // Integer Random.Range excludes its maximum, so a 1000-pixel-wide screen yields x from 300 to
    // 699.
    int x = UnityEngine.Random.Range((int)(Screen.width * 0.3f), (int)(Screen.width * 0.7f));
    int y = UnityEngine.Random.Range((int)(Screen.height * 0.3f), (int)(Screen.height * 0.7f));
    Vector2 ScreenPos = new Vector2(x, y);

    Vector2 temp = Vector2.zero;
    RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, ScreenPos, Camera.main, out temp);

    return temp;
  }

  /// <summary>
  /// 将像素坐标转换为屏幕坐标
  /// </summary>
  public Vector2 TransformPixelToScreenPos(Vector2 PixelPos, Vector3 Screenleftdown, Vector3 Screenrightup,
    Vector2 ScreenSize)
  {
    Vector2 ret = Vector2.zero;
    // Inverse of the screen-to-pixel mapping: with the same numbers, (960,540) returns (5,2.5).
    ret.x = (PixelPos.x / ScreenSize.x) * (Screenrightup.x - Screenleftdown.x) + Screenleftdown.x;
    ret.y = (PixelPos.y / ScreenSize.y) * (Screenrightup.y - Screenleftdown.y) + Screenleftdown.y;
    return ret;
  }

  /// <summary>
  /// 世界坐标
  /// </summary>
  public Vector2 TransformWorldToPixelPos(Vector3 worldPoint, Vector2 Screenleftdown, Vector2 Screenrightup,
    Vector2 ScreenSize)
  {
    Vector2 ret = Vector2.zero;

    Vector2 worldToScreenPos = Camera.main.WorldToScreenPoint(worldPoint);
    ret.x = (worldToScreenPos.x - Screenleftdown.x) / (Screenrightup.x - Screenleftdown.x) * ScreenSize.x;
    ret.y = (worldToScreenPos.y - Screenleftdown.y) / (Screenrightup.y - Screenleftdown.y) * ScreenSize.y;
    return ret;
  }
}
