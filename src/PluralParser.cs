using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Picks the form of a plural text for its number, for example
/// "Doors: 3"=[[0]]"нет препятствий"[[1]]"препятствие"[[one]]"препятствие"[[few]]"препятствия"[[many]]"препятствий"
/// gives "препятствия" in Russian. A selector equal to the number wins over the number's plural
/// category in the current locale; with neither, the head comes back. A text without that shape
/// comes back unchanged.
/// </summary>
public class PluralParser
{
    private static readonly Regex sPluralText = new Regex("^\\s*\"([^\"]*)\"\\s*=\\s*((?:\\[\\[[^\\]]*\\]\\]\\s*\"[^\"]*\"\\s*)+)$");
    private static readonly Regex sForm = new Regex("\\[\\[([^\\]]*)\\]\\]\\s*\"([^\"]*)\"");
    private static readonly Regex sNumber = new Regex("-?\\d+");

    private SystemLanguage m_Locale;

    public PluralParser(SystemLanguage locale)
    {
        m_Locale = locale;
    }

    public void SetLocale(SystemLanguage locale)
    {
        m_Locale = locale;
    }

    public string Parse(string text)
    {
        Match match = sPluralText.Match(text);
        if (!match.Success)
            return text;

        string head = match.Groups[1].Value;
        int number;
        if (!int.TryParse(sNumber.Match(head).Value, out number))
            return head;

        string category = getCategory(number);
        string categoryForm = null;
        foreach (Match form in sForm.Matches(match.Groups[2].Value))
        {
            string selector = form.Groups[1].Value;
            if (selector == number.ToString())
                return form.Groups[2].Value;
            if (selector == category && categoryForm == null)
                categoryForm = form.Groups[2].Value;
        }
        return categoryForm ?? head;
    }

    private string getCategory(int number)
    {
        int n = number < 0 ? -number : number;
        if (m_Locale != SystemLanguage.Russian)
            return n == 1 ? "one" : "other";

        if (n % 10 == 1 && n % 100 != 11)
            return "one";
        if (n % 10 >= 2 && n % 10 <= 4 && (n % 100 < 12 || n % 100 > 14))
            return "few";
        return "many";
    }
}
