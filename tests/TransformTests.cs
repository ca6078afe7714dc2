/*
 * Checks the transform extension setters and the TransformUtils conversions. Each test places
 * objects at known positions, rotations and scales and compares the results with hand-worked
 * vectors.
 */
using UnityEngine;
using Xunit;

public class TransformTests
{
    private static void near(Vector3 expected, Vector3 actual)
    {
        // The message prints both vectors so a failed comparison shows what was produced.
        Assert.True(expected == actual, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void ConvertPointAndBoundsBetweenTransforms()
    {
        GameObject from = new GameObject("from");
        from.transform.localPosition = new Vector3(10, 0, 0);
        from.transform.SetRotation2D(90);
        from.transform.SetScaleXY(2);
        GameObject to = new GameObject("to");
        to.transform.SetPos2D(0, 5);

        // (1,0,0) scaled by 2 is (2,0,0), rotated 90° is (0,2,0), and moved by (10,0,0) is world
        // (10,2,0). Seen from "to" at (0,5), that is (10,-3,0).
        near(new Vector3(10, -3, 0), TransformUtils.ConvertPoint(new Vector3(1, 0, 0), from.transform, to.transform));

        Bounds bounds = TransformUtils.ConvertBounds(new Bounds(Vector3.zero, new Vector3(2, 2, 2)), from.transform, to.transform);
        near(new Vector3(10, -5, 0), bounds.center);
        // The size is carried like a vector: (2,2,2) scaled to (4,4,2) and rotated 90° becomes
        // (-4,4,2), keeping the negative sign.
        near(new Vector3(-4, 4, 2), bounds.size);
        // With one transform the bounds are taken as world space, so the origin becomes (0,-5,0)
        // relative to "to".
        bounds = TransformUtils.ConvertBounds(new Bounds(Vector3.zero, new Vector3(2, 2, 2)), to.transform);
        near(new Vector3(0, -5, 0), bounds.center);

        GameObject.Destroy(from);
        GameObject.Destroy(to);
    }

    [Fact]
    public void ConvertPointBetweenCameras()
    {
        Camera fromCam = new GameObject("fromCam").AddComponent<Camera>();
        Camera toCam = new GameObject("toCam").AddComponent<Camera>();
        toCam.transform.position = new Vector3(3, 4, 0);

        // The point comes out shifted by toCam's position: (1,1,2) + (3,4,0) = (4,5,2), with z
        // kept.
        near(new Vector3(4, 5, 2), TransformUtils.ConvertPoint(new Vector3(1, 1, 2), fromCam, toCam));
        GameObject.Destroy(fromCam.gameObject);
        GameObject.Destroy(toCam.gameObject);
    }

    [Fact]
    public void SettersWorkInLocalAndWorldSpace()
    {
        GameObject parent = new GameObject("parent");
        parent.transform.localPosition = new Vector3(1, 1, 0);
        parent.transform.Scale(2);
        GameObject child = new GameObject("child");
        child.transform.parent = parent.transform;
        GameObject grandChild = new GameObject("grandChild");
        grandChild.transform.parent = child.transform;

        // The parent sits at (1,1) with scale 2, so world (5,3) is local ((5-1)/2, (3-1)/2) =
        // (2,1).
        child.transform.SetGlobalPos2D(5, 3);
        near(new Vector3(2, 1, 0), child.transform.localPosition);
        child.transform.SetGlobalPosX(1);
        child.transform.SetGlobalPosY(1);
        near(Vector3.zero, child.transform.localPosition);
        child.transform.SetPosX(1);
        child.transform.SetPosY(2);
        child.transform.SetPosZ(3);
        // World = (1,1,0) + 2×(1,2,3) = (3,5,6), which shows these setters work in local space.
        near(new Vector3(3, 5, 6), child.transform.position);

        child.transform.Flip(true, false);
        child.transform.Flip(true, false);
        // Flip sets the sign rather than toggling it, so two x flips still leave x negative. The
        // 0.5 is the child's local scale under a parent scaled by 2.
        near(new Vector3(-0.5f, 0.5f, 0.5f), child.transform.localScale);
        child.transform.Flip(false, true);
        // A false flag makes that axis positive again.
        near(new Vector3(0.5f, -0.5f, 0.5f), child.transform.localScale);
        child.transform.SetScaleX(3);
        child.transform.SetScaleY(4);
        // SetScaleX and SetScaleY store the value as given, dropping the earlier sign, and leave z
        // alone.
        near(new Vector3(3, 4, 0.5f), child.transform.localScale);
        child.transform.SetScaleXY(5, 6);
        near(new Vector3(5, 6, 0.5f), child.transform.localScale);

        Assert.Equal(0, parent.transform.GetHierarchyDepth());
        Assert.Equal(2, grandChild.transform.GetHierarchyDepth());

        child.transform.Reset();
        near(Vector3.zero, child.transform.localPosition);
        near(Vector3.one, child.transform.localScale);
        // After Reset the child sits exactly at the parent's position.
        near(new Vector3(1, 1, 0), child.transform.position);
        GameObject.Destroy(parent);
    }
}
