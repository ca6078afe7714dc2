/*
 * Keeps the untinted color of every T under a container, inactive ones included, and recolors them
 * all by multiplying those stored colors by a single tint; subclasses say how a color is read and
 * written. UpdateWidgets must be rerun when children change, and it applies white first so the
 * colors it reads carry no tint.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class ColorGroup<T> where T: Component
{
    private Color m_LastTintColor;
    private GameObject m_Container;
    private Dictionary<T, Color> m_Widgets;

    protected ColorGroup(GameObject container)
    {
        m_LastTintColor = Color.white;

        m_Container = container;
        m_Widgets = new Dictionary<T, Color>();

        UpdateWidgets();
    }

    public void UpdateWidgets()
    {
        // сбросим цвет если был неправильный (касается канваса, который применяется родителем)
        Color? savedTintColor = null;
        if (m_LastTintColor != Color.white)
        {
            savedTintColor = m_LastTintColor;
            Tint(Color.white);
        }

        m_Widgets.Clear();
        T[] widgets = m_Container.GetComponentsInChildren<T>(true);
        for (int i = 0; i < widgets.Length; ++i)
        {
            m_Widgets.Add(widgets[i], getColor(widgets[i]));
        }

        // вернмем назад
        if (savedTintColor != null)
            Tint(savedTintColor.Value);
    }

    public void Tint(Color multColor)
    {
        if (m_LastTintColor == multColor)
            return;

        m_LastTintColor = multColor;
        foreach (var pair in m_Widgets)
        {
            // Componentwise product: base (1, 0.5, 0, 1) times tint (1, 1, 1, 0.5) gives (1, 0.5,
            // 0, 0.5).
            Color color = pair.Value * multColor;
            setColor(pair.Key, color);
        }
    }

    protected abstract void setColor(T widget, Color c);
    protected abstract Color getColor(T widget);
}
