using System.Text.RegularExpressions;

namespace ArshinLib;

/// <summary>
/// Links to verification records of the FGIS «Аршин» registry: a record is opened at
/// ".../results/1-{number}", where the number is the record's digits.
/// </summary>
public static class ArshinLink
{
    private const string ResultsUrl = "https://fgis.gost.ru/fundmetrology/cm/results/1-";

    /// <summary>
    /// A link to a record; spaces are removed before matching, so a link broken by spaces still
    /// matches.
    /// </summary>
    private static readonly Regex LinkRe = new(@"results/1-(\d{6,})", RegexOptions.Compiled);

    /// <summary>
    /// A bare record number, with or without the "1-" prefix of the link.
    /// </summary>
    private static readonly Regex NumberRe = new(@"^(?:1-)?(\d+)$", RegexOptions.Compiled);

    /// <summary>
    /// Link to the record with the given number (a bare number or a pasted link). Null or blank
    /// gives null; text that holds no record number is given back trimmed.
    /// </summary>
    public static string ToUrl(string id)
    {
        if (string.IsNullOrWhiteSpace(id))
            return null;

        var text = id.Trim();
        if (TryParse(text, out var number))
            return ResultsUrl + number;

        var bare = NumberRe.Match(text);
        return bare.Success ? ResultsUrl + bare.Groups[1].Value : text;
    }

    /// <summary>
    /// Cuts a pasted record link down to its number. False, with a null number, when the text
    /// holds no link.
    /// </summary>
    public static bool TryParse(string text, out string number)
    {
        number = null;
        if (string.IsNullOrWhiteSpace(text))
            return false;

        var match = LinkRe.Match(Regex.Replace(text, @"\s", string.Empty));
        if (!match.Success)
            return false;

        number = match.Groups[1].Value;
        return true;
    }
}
