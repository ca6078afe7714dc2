/*
 * Tints a group of T components, at once through SetTint or on the next Update after TintColor is
 * changed directly.
 */
using UnityEngine;

public abstract class GroupTint<T> : MonoBehaviour where T : Component
{
    public Color TintColor;

    private ColorGroup<T> m_Group;
    private Color m_CurTint;

    protected abstract ColorGroup<T> createGroup();

    public void SetTint(Color color)
    {
        TintColor = color;
        setTint(color);
    }


    void Start()
    {
        // White matches the tint a new ColorGroup starts with, so a white TintColor triggers
        // nothing.
        m_CurTint = Color.white;
        m_Group = createGroup();
    }

    void Update()
    {
        if (m_CurTint != TintColor)
            setTint(TintColor);
    }

    public void UpdateWidgets()
    {
        m_Group.UpdateWidgets();
    }

    private void setTint(Color color)
    {
        m_CurTint = color;
        m_Group.Tint(m_CurTint);
    }
}
