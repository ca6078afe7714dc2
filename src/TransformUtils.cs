/*
 * Extension and static helpers for Unity transforms: converting points and bounds between spaces,
 * resetting a transform, and setting single components of position, rotation or scale. The setters
 * copy the Vector3, change the chosen axes and assign it back, because Transform properties return
 * copies that cannot be edited in place. Local setters work on localPosition or localScale
 * relative to the parent, while the global ones work on position in world space.
 */
using UnityEngine;
using System;

public static class TransformUtils
{
    /// <summary>
    /// Convert point 'p' position in 'from' transform space to target transform space
    /// works only for one transform depth level
    /// </summary>
    public static Vector3 ConvertPoint(Vector3 p, Transform fromTrans, Transform toTrans)
    {
        // The point goes from fromTrans local space to world space, then into toTrans local space.
        p = fromTrans.TransformPoint(p);

        return toTrans.InverseTransformPoint(p);
    }

    public static Vector3 ConvertPoint(Vector3 p, Camera fromCam, Camera toCam)
    {
        // The route goes through screen space, and the z from WorldToScreenPoint (distance in
        // front of fromCam) is reused as the distance in front of toCam.
        Vector3 point = fromCam.WorldToScreenPoint(p);

        return toCam.ScreenToWorldPoint(point);
    }

    /// <summary>
    /// Convert bounds 'b' in 'from' transform space to target transform space
    /// works only for one transform depth level
    /// </summary>
    public static Bounds ConvertBounds(Bounds b, Transform fromTrans, Transform toTrans)
    {
        // Only the two corners are converted; under rotation or a negative scale the new min can
        // exceed max on an axis, and SetMinMax does not reorder them.
        Vector3 min = ConvertPoint(b.min, fromTrans, toTrans);
        Vector3 max = ConvertPoint(b.max, fromTrans, toTrans);

        b.SetMinMax(min, max);

        // Bounds is a struct, so the caller's value is unchanged and only the returned copy holds
        // the new extents.
        return b;
    }

    public static Bounds ConvertBounds(Bounds b, Transform toTrans)
    {
        // b is treated as already in world space and converted into toTrans local space.
        Vector3 min = toTrans.InverseTransformPoint(b.min);
        Vector3 max = toTrans.InverseTransformPoint(b.max);

        b.SetMinMax(min, max);

        return b;
    }

    public static void Reset (this Transform t)
    {
        // Only local values are reset, so the world pose still follows the parent.
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale    = Vector3.one;
    }

    public static void SetRotation2D(this Transform t, float rot)
    {
        // Replaces the whole local rotation with a Z rotation in degrees, dropping any X or Y
        // rotation.
        t.localRotation = Quaternion.Euler(0.0f, 0.0f, rot);
    }

    public static void SetPos2D(this Transform t, float x, float y)
    {
        // Z is kept.
        Vector3 position = t.localPosition;
        position.x = x;
        position.y = y;
        t.localPosition = position;
    }

    public static void SetGlobalPos2D(this Transform t, float x, float y)
    {
        Vector3 position = t.position;
        position.x = x;
        position.y = y;
        t.position = position;
    }

    public static void Scale(this Transform t, float value)
    {
        // All three axes are multiplied, so (1, 2, 1) scaled by 0.5 gives (0.5, 1, 0.5).
        t.localScale *= value;
    }
    
    public static void Flip(this Transform t, bool flipX, bool flipY)
    {
        Vector3 scale = t.localScale;
        
        // The sign is forced, not toggled, so a scale x of 2 becomes -2 and stays -2 on a second
        // Flip(true, false).
        if (flipX)
            scale.x = -Mathf.Abs(scale.x);
        else
            scale.x = Mathf.Abs(scale.x);

        if (flipY)
            scale.y = -Mathf.Abs(scale.y);
        else
            scale.y = Mathf.Abs(scale.y);

        t.localScale = scale;
    }

    public static void SetScaleX(this Transform t, float value)
    {
        Vector3 scale = t.localScale;
        scale.x = value;
        t.localScale = scale;
    }

    public static void SetScaleY(this Transform t, float value)
    {
        Vector3 scale = t.localScale;
        scale.y = value;
        t.localScale = scale;
    }

    public static void SetScaleXY(this Transform a_t, float a_value)
    {
        // Z scale is left unchanged.
        SetScaleXY(a_t, a_value, a_value);
    }

    public static void SetScaleXY(this Transform a_t, float a_x, float a_y)
    {
        Vector3 scale = a_t.localScale;
        scale.x = a_x;
        scale.y = a_y;
        a_t.localScale = scale;
    }

    public static void SetPosX(this Transform t, float value)
    {
        Vector3 pos = t.localPosition;
        pos.x = value;
        t.localPosition = pos;
    }

    public static void SetGlobalPosX(this Transform t, float value)
    {
        Vector3 pos = t.position;
        pos.x = value;
        t.position = pos;
    }

    public static void SetPosY(this Transform t, float value)
    {
        Vector3 pos = t.localPosition;
        pos.y = value;
        t.localPosition = pos;
    }

    public static void SetGlobalPosY(this Transform t, float value)
    {
        Vector3 pos = t.position;
        pos.y = value;
        t.position = pos;
    }

    public static void SetPosZ(this Transform t, float value)
    {
        Vector3 pos = t.localPosition;
        pos.z = value;
        t.localPosition = pos;
    }

    public static int GetHierarchyDepth(this Transform t)
    {
        int depth = 0;

        // Counts ancestors, so a root gives 0 and a direct child of a root gives 1.
        while(t.parent != null)
        {
            t = t.parent;
            depth++;
        }

        return depth;
    }
}
