/*
 * Localizes UILabel components: each label's current text is taken as a lookup key and replaced by
 * LocalizationManager.GetStr for that key and a file name. Awake creates the map, Start registers
 * the inspector-listed labels and subscribes to OnLocaleChanged, and OnDestroy unsubscribes. Keys
 * are remembered per file name, so UpdateLocalization can look every label up again after a locale
 * change and then raise OnLablesLocalized.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Обеспечивает поддержку многоязычности приложения.
/// Основой для локализации <see cref="LocalizationObject"/> служат csv файлы, для перевода всех возможных языков.
/// </summary>
public class LocalizationObject : MonoBehaviour
{
    [Serializable]
    public struct SCustomFileLabels
    {
        public string fileName;
        public UILabel[] labels;
    }

    public UILabel[] Labels;
    public SCustomFileLabels[] customFileLabels;

    /// <summary>
    /// Maps file name to label to key; the key has to be kept because the label text is overwritten
    /// by the translation.
    /// </summary>
    private Dictionary<string, Dictionary<UILabel, string>> mLocLabels;

    public event Action OnLablesLocalized;

    private void Awake()
    {
        // AddLabel and SetLabelKey need this map, so calling them before Awake meets a null
        // dictionary.
        mLocLabels = new Dictionary<string, Dictionary<UILabel, string>>();
    }

    private void Start()
    {
        if (Labels != null && Labels.Length > 0)
        {
            for (int i = 0; i < Labels.Length; i++)
            {
                if (Labels[i] != null)
                {
                    // An empty file name makes GetStr use the manager's default file.
                    AddLabel(string.Empty, Labels[i]);
                }
            }
        }

        if (customFileLabels != null && customFileLabels.Length > 0)
        {
            for (int i = 0; i < customFileLabels.Length; i++)
            {
                if (customFileLabels[i].labels == null)
                    continue;

                foreach (var label in customFileLabels[i].labels)
                {
                    if (label != null)
                    {
                        AddLabel(customFileLabels[i].fileName, label);
                    }
                }
            }
        }

        // Subscribed after the initial lookups, which already used the current locale.
        LocalizationManager.instance.OnLocaleChanged += UpdateLocalization;

        SaveCalls.Call(OnLablesLocalized);
    }

    /// <summary>
    /// Задает лейбел, который будет локализоваться относительно текущего фразо-словаря
    /// </summary>
    /// <param name="fileName">название файла из csv, если пустая строка или 'default', тогда будет взят весь фразо-словарь</param>
    public void AddLabel(string fileName, UILabel label)
    {
        // The current text becomes the key, so calling this again on a label that is already
        // localized takes its translated text as the key.
        SetLabelKey(fileName, label, label.text);
    }

    public void SetLabelKey(string fileName, UILabel label, string key)
    {
        Dictionary<UILabel, string> labels;

        if (!mLocLabels.TryGetValue(fileName, out labels))
        {
            labels = new Dictionary<UILabel, string>();
            mLocLabels.Add(fileName, labels);
        }

        // Registering the same label again under the same file replaces its key; under another
        // file name it stays in both maps and is set from each.
        labels[label] = key;

        label.text = LocalizationManager.instance.GetStr(fileName, key);
    }

    /// <summary>
    /// Заполняет лейбл текстом, выбранного языка
    /// </summary>
    public void UpdateLocalization()
    {
        var instance = LocalizationManager.instance;

        foreach (var pair in mLocLabels)
        {
            foreach (var label in pair.Value)
            {
                label.Key.text = instance.GetStr(pair.Key, label.Value);
            }
        }

        // Raised after every registered label has been refreshed.
        SaveCalls.Call(OnLablesLocalized);
    }

    private void OnDestroy()
    {
        // Without this, the manager's event would keep calling into the destroyed object.
        LocalizationManager.instance.OnLocaleChanged -= UpdateLocalization;
    }
}
