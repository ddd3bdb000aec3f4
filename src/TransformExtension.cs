/*
 * Sets only a transform's local z, writing the copied position vector back whole.
 */
using UnityEngine;

public static class TransformExtension
{
    public static void SetLocalPosZ(this Transform transform, float z)
    {
        Vector3 pos = transform.localPosition;
        pos.z = z;
        transform.localPosition = pos;
    }
}
