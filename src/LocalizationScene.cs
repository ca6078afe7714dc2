using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
/// Обеспечивает поддержку многоязычности приложения.
/// Данный класс предназначен для того, чтобы обновлять локализацию лейблов во всей сцене,
/// при изменении текущей культуры, таким образом <see cref="LocalizationObject"/> реализует тот же функционал, при условии,
/// что ему не нужно локализовать лейблы, из-за пределов своей сцены.
///<br/>        
/// Для того, чтобы запустить обновление локализации лейблов, достаточно разместить экземпляр данного класса
/// в первой загружаемой сцене.
/// </summary>
public class LocalizationScene : MonoBehaviour
{
    private const string LOC_SCENE_TAG = "LocalizationScene";

    public UILabel[] Labels;

    private Dictionary<UILabel, string> m_LocLabels;

    private Action m_OnLocalize;
    private bool m_Started;

    /// <summary>
    /// The dictionary is created in the constructor, so SetLabelKey works even before Awake.
    /// </summary>
    public LocalizationScene()
    {
        m_Started = false;
        m_LocLabels = new Dictionary<UILabel, string>();
    }

    public static LocalizationScene TryToFindInScene()
    {
        GameObject obj = GameObject.FindGameObjectWithTag(LOC_SCENE_TAG);
        return obj != null ? obj.GetComponent<LocalizationScene>() : null;
    }

    private void Awake()
    {
        // Labels must not be null; Awake throws otherwise. The text set in the editor is used as
        // the key.
        for (int i = 0; i < Labels.Length; i++)
        {
            if (Labels[i] != null)
            {
                m_LocLabels[Labels[i]] = Labels[i].text;
            }
        }
    }

    private void Start()
    {
        m_Started = true;
        UpdateLocalization();
    }

    public void AddLabel(UILabel label)
    {
        SetLabelKey(label, label.text);
    }

    public void SetLabelKey(UILabel label, string key)
    {
        m_LocLabels[label] = key;

        // Before Start, only the key is stored. Start then localizes all labels in one pass.
        if (m_Started)
        {
            label.text = LocalizationManager.instance.GetStr(string.Empty, key);
        }
    }

    public void AddListener(Action callback)
    {
        m_OnLocalize += callback;
    }

    public void RemoveListener(Action callback)
    {
        m_OnLocalize -= callback;
    }

    public void UpdateLocalization()
    {
        LocalizationManager instance = LocalizationManager.instance;

        foreach (var label in m_LocLabels)
        {
            // Always reads from the default file.
            label.Key.text = instance.GetStr(string.Empty, label.Value);
        }

        if (m_OnLocalize != null)
        {
            m_OnLocalize();
        }
    }
}
