using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A brush's footprint: the pixel coordinates that one stamp of the brush covers.
/// </summary>
public interface BrushShape
{
    List<Vector2> GetBrushShapePoints();
}
