/*
 * Masks listed words in player names with asterisks, ignoring letter case and keeping the length.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Censor
{
    private List<Regex> patterns = new List<Regex>();

    public Censor(IList<string> words)
    {
        foreach (string word in words)
        {
            if (!string.IsNullOrEmpty(word))
            {
                patterns.Add(new Regex(Regex.Escape(word), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
            }
        }
    }

    public string CensorText(string text)
    {
        foreach (Regex pattern in patterns)
        {
            text = pattern.Replace(text, match => new string('*', match.Length));
        }
        return text;
    }
}
