/*
 * Loads the brush texture from Resources and returns the coordinates of each pixel whose alpha is
 * not zero, scanning column by column.
 */
using System.Collections.Generic;
using UnityEngine;

public class brush_shape : BrushShape

{
  public List<Vector2> GetBrushShapePoints()
  {
    List<Vector2> list = new List<Vector2>();
    Texture2D texture2D = Resources.Load("Image/CleanCar/Pen/brush") as Texture2D;

    for (int i = 0; i < texture2D.width; i++)
    {
      for (int j = 0; j < texture2D.height; j++)
      {
        if (texture2D.GetPixel(i, j).a != 0)
        {
          list.Add(new Vector2(i, j));
        }
      }
    }


    return list;
  }
}
