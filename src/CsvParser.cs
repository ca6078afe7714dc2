using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads LocalizationManager's CSV files: one "key,value" record a line. A field may stand in
/// double quotes, inside which commas, line breaks and doubled quotes ("") stand for themselves.
/// Blank lines are skipped, and a repeated key throws.
/// </summary>
public class CsvParser : IParser
{
    private Dictionary<string, string> m_Phrases;

    public CsvParser()
    {
        m_Phrases = new Dictionary<string, string>();
    }

    public Dictionary<string, string> phrases
    {
        get { return m_Phrases; }
    }

    public void Load(TextAsset textAsset)
    {
        string text = textAsset.text;
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;

        m_Phrases.Clear();
        // One step past the end closes the last record as a line break would.
        for (int i = 0; i <= text.Length; ++i)
        {
            char c = i < text.Length ? text[i] : '\n';
            if (quoted && i < text.Length)
            {
                if (c != '"')
                    field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"')
                    field.Append(text[++i]);
                else
                    quoted = false;
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',' || c == '\n')
            {
                fields.Add(field.ToString());
                field.Length = 0;
                if (c == '\n')
                {
                    addRecord(fields);
                    fields.Clear();
                }
            }
            else if (c != '\r')
            {
                field.Append(c);
            }
        }
    }

    private void addRecord(List<string> fields)
    {
        if (fields.Count == 1 && fields[0].Length == 0)
            return;

        if (m_Phrases.ContainsKey(fields[0]))
            throw new Exception("[CsvParser] key duplication: " + fields[0]);

        m_Phrases.Add(fields[0], fields.Count > 1 ? fields[1] : string.Empty);
    }
}
