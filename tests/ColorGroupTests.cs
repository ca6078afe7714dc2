/*
 * Tests for the color group classes through Tinted, a component holding only a color, and
 * subclasses that point a group at the Tinted widgets under their own GameObject. GroupTint is
 * checked to multiply each widget's remembered color by the tint, including inactive children and
 * widgets added later. GroupAlphaAnimator is checked to fade alpha over time and report
 * completion.
 */
using UnityEngine;
using Xunit;

// The library's caller supplies the component with a color and the subclasses that reach it.
public class Tinted : MonoBehaviour
{
    public Color color;
}

public class TintedGroup : ColorGroup<Tinted>
{
    public TintedGroup(GameObject container) : base(container) { }

    /// <summary>
    /// The group reads and writes widget colors only through these two overrides.
    /// </summary>
    protected override void setColor(Tinted widget, Color c) { widget.color = c; }
    protected override Color getColor(Tinted widget) { return widget.color; }
}

public class TintedGroupTint : GroupTint<Tinted>
{
    protected override ColorGroup<Tinted> createGroup() { return new TintedGroup(gameObject); }
}

public class TintedAlphaAnimator : GroupAlphaAnimator<Tinted>
{
    protected override ColorGroup<Tinted> createGroup() { return new TintedGroup(gameObject); }
}

public class ColorGroupTests
{
    private static Tinted addTinted(GameObject parent, Color color, bool active)
    {
        GameObject go = new GameObject("tinted");
        go.transform.parent = parent.transform;
        go.SetActive(active);
        Tinted tinted = go.AddComponent<Tinted>();
        tinted.color = color;
        return tinted;
    }

    [Fact]
    public void GroupTintMultipliesTheOriginalColors()
    {
        GameObject root = new GameObject("root");
        Tinted red = addTinted(root, new Color(1, 0, 0, 0.8f), true);
        Tinted grey = addTinted(root, new Color(0.5f, 0.5f, 0.5f, 1), false);
        TintedGroupTint tint = root.AddComponent<TintedGroupTint>();
        tint.TintColor = Color.white;
        // This first frame records each widget's own color as its original.
        Engine.Frame(0.02f);

        // Components multiply against the originals: red (1,0,0,0.8) × (0.5,1,1,0.5) =
        // (0.5,0,0,0.4), and grey is tinted even though it is inactive.
        tint.SetTint(new Color(0.5f, 1, 1, 0.5f));
        Assert.Equal(new Color(0.5f, 0, 0, 0.4f), red.color);
        Assert.Equal(new Color(0.25f, 0.5f, 0.5f, 0.5f), grey.color);

        tint.TintColor = new Color(1, 1, 1, 0.25f);
        Engine.Frame(0.02f);
        // This is computed again from the original, not from the tinted value: 0.8 × 0.25 = 0.2.
        Assert.Equal(new Color(1, 0, 0, 0.2f), red.color);

        Tinted added = addTinted(root, new Color(0, 1, 0, 1), true);
        // UpdateWidgets picks up the new widget without tinting red a second time.
        tint.UpdateWidgets();
        Assert.Equal(new Color(0, 1, 0, 0.25f), added.color);
        Assert.Equal(new Color(1, 0, 0, 0.2f), red.color);
        GameObject.Destroy(root);
    }

    [Fact]
    public void FadeOutEndsAtZeroAlphaAndCompletes()
    {
        GameObject root = new GameObject("root");
        Tinted widget = addTinted(root, new Color(1, 1, 1, 0.8f), true);
        TintedAlphaAnimator animator = root.AddComponent<TintedAlphaAnimator>();
        bool? completed = null;
        animator.OnComplete = fadeIn => completed = fadeIn;
        Engine.Frame(0.02f);
        // With no fade running, the animator disables itself.
        Assert.False(animator.enabled);

        animator.FadeOut(0.1f);
        Engine.Frame(0.05f);
        // Halfway through a 0.1 s fade, alpha is 0.8 × 0.5 = 0.4.
        Assert.Equal(0.4f, widget.color.a, 3);
        Assert.Null(completed);
        Engine.Frame(0.06f);
        Assert.Equal(0f, widget.color.a, 3);
        // Past the duration alpha reaches 0 and OnComplete gets false for a fade out.
        // InstantFadeIn then restores the original 0.8, not 1.
        Assert.False(completed);
        Assert.False(animator.enabled);

        animator.InstantFadeIn();
        Assert.Equal(0.8f, widget.color.a, 3);
        GameObject.Destroy(root);
    }
}
