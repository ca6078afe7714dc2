/*
 * Reads and writes gettext-style PO text as a dictionary from msgid to msgstr. Load feeds lines in
 * order to parseLine, a three-state machine whose toNextState advances the state and, on leaving
 * InStr, stores the accumulated pair. Save writes the pairs back in the same form behind a comment
 * header, with newlines and backslashes escaped so they round-trip through decodeEndOfLine.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;


public class POParser : IParser
{
    protected const string MSG_ID = "msgid";
    protected const string MSG_STR = "msgstr";
    protected const char COMMENT = '#';

    private const string VERSION = "1.2.1";

    private enum EState
    {
        Idle,

        InID,
        InStr,
    }

    public Dictionary<string, string> phrases
    {
        get
        {
            return m_Phrases;
        }

        set
        {
            // The setter copies the given dictionary, while the getter returns the live one that
            // Load fills.
            m_Phrases = new Dictionary<string, string>(value);
        }
    }

    private EState m_State;
    private string m_ID;
    private string m_Str;
    private Dictionary<string, string> m_Phrases;

    public POParser()
    {
        m_State = EState.Idle;
        m_Phrases = new Dictionary<string, string>();
    }

    public void Load(string fileName)
    {
        // A missing resource, or one that is not a TextAsset, yields null here, and the next call
        // then fails on textAsset.text.
        TextAsset textAsset = Resources.Load(fileName) as TextAsset;
        Load(textAsset);
    }

    public void Load(TextAsset textAsset)
    {
        // Splitting on '\n' alone leaves a trailing '\r' on CRLF lines; extractStr ignores it
        // because it reads only between the first and last quote.
        string[] lines = textAsset.text.Split('\n');

        m_Phrases.Clear();
        for (int i = 0; i < lines.Length; ++i)
        {
            parseLine(lines[i]);
        }

        // отработаем последнюю строку, если вдруг её не отработали
        if (m_State == EState.InStr)
        {
            toNextState();
        }
    }

    public void Save(string filePath)
    {
        // создаем массив (как будто есть строка для версии)
        string[] lines = new string[m_Phrases.Count + 1];

        lines[0] = "# [POParser] ver " + VERSION + "\n";
        int i = 1;
        foreach (KeyValuePair<string, string> pair in m_Phrases)
        {
            lines[i] = toLine(pair.Key, pair.Value);
            i++;
        }
        // Each toLine result already ends in '\n' and WriteAllLines adds another, so entries are
        // separated by blank lines, which the parser treats as the end of a msgstr; the header
        // starts with '#', so Load skips it.
        File.WriteAllLines(filePath, lines);
    }

    protected virtual void parseLine(string line)
    {
        switch (m_State)
        {
            case EState.Idle:
                if (string.IsNullOrEmpty(line) || line[0] == COMMENT) return;
                if (tryToFindKey(line, MSG_ID, out m_ID))
                {
                    toNextState();
                    return;
                }
                break;

            case EState.InID:
                if (tryToFindKey(line, MSG_STR, out m_Str))
                {
                    toNextState();
                    return;
                }

                // читаем ID, который разбит на несколько строк
                string strPart;
                // A continuation line without a quoted part appends nothing.
                extractStr(line, out strPart);
                m_ID += strPart;
                break;

            case EState.InStr:
                string idPart;

                // проверяем, что нет начала новой строки
                if (tryToFindKey(line, MSG_ID, out idPart))
                {
                    // закончили с текущей строкой
                    toNextState();

                    // начали новую строку
                    m_ID = idPart;
                    // Two steps: InStr to Idle stores the finished pair, then Idle to InID starts
                    // the new msgid with idPart.
                    toNextState();
                    return;
                }

                // парсим многострочную строку
                string str;
                // A line without a quote pair, such as a blank line, ends the msgstr and stores
                // the pair.
                if (extractStr(line, out str))
                {
                    m_Str += str;
                }
                else
                {
                    // переходим в следующий режим
                    toNextState();
                }
                break;
        }
    }

    protected virtual string toLine(string id, string str)
    {
        id = encodeEndOfLine(id);
        str = encodeEndOfLine(str);

        string line = MSG_ID + " \"" + id + "\"\n";
        line += MSG_STR + " \"" + str + "\"\n";
        return line;
    }

    // возвращает строку, в которой поставлены esc-последовательности для перехода на новую строку
    protected static string encodeEndOfLine(string str)
    {
        // Backslashes are doubled before newlines become \n; the other order would double the
        // backslash of each new \n escape.
        str = str.Replace("\\", "\\\\").Replace("\n", "\\n");
        return str.Replace("\r", string.Empty);
    }

    // возвращает строку, в которой заменены скрытые символы конца строки
    protected static string decodeEndOfLine(string str)
    {
        // Only "\n" and "\\" are decoded. Other backslash sequences stay as written.
        return Regex.Replace(str, @"\\([\\n])", m => m.Groups[1].Value == "n" ? "\n" : "\\");
    }

    protected void addPhrase(string id, string str)
    {
        // A repeated msgid throws, which aborts Load with only the entries before it kept.
        if (m_Phrases.ContainsKey(id))
            throw new Exception("[POParser] key duplication: " + id);

        m_Phrases.Add(id, str);
    }

    private void toNextState()
    {
        switch (m_State)
        {
            case EState.Idle:
                m_State = EState.InID;
                break;

            case EState.InID:
                m_State = EState.InStr;
                break;

            case EState.InStr:
                m_State = EState.Idle;
                addPhrase(m_ID, m_Str);
                break;
        }
    }

    private static bool tryToFindKey(string line, string key, out string keyValue)
    {
        // проверяем, есть ли в начале 
        if (!line.StartsWith(key))
        {
            keyValue = string.Empty;
            return false;
        }

        // проверили, что содержится в дальнейшей строке
        extractStr(line, out keyValue);
        return true;
    }

    // получаем значение, которое записано в кавычках "abc"
    private static bool extractStr(string line, out string value)
    {
        int begin = line.IndexOf('"') + 1;
        int end = line.LastIndexOf('"');
        // For msgid "Hello" the quotes sit at 6 and 12, giving begin 7 and length 5; with no
        // quotes begin is 0 and end -1, and with one quote end is below begin, so length is
        // negative.
        int length = end - begin;

        if (length < 0)
        {
            value = string.Empty;
            return false;
        }

        value = line.Substring(begin, length);
        value = decodeEndOfLine(value);
        return true;
    }

}
