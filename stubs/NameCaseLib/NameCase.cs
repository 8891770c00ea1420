// Stand-in for NameCaseLib: detects the gender of a Russian full name ("Фамилия Имя Отчество")
// and declines it into the genitive case by the regular endings of surnames, first names and
// patronymics. Only the members the program calls.
namespace NameCaseLib;

public static class NCL
{
    public enum Gender
    {
        Null,
        Man,
        Woman
    }

    /// <summary>
    /// NameCaseLib's Padeg lists all six Russian cases; this stub has only the nominative and the
    /// genitive, so no other case can be asked for here.
    /// </summary>
    public enum Padeg
    {
        IMENITLN,
        RODITLN
    }
}

/// <summary>
/// Правила русского языка.
/// </summary>
public class Ru
{
    private const string Consonants = "бвгджзклмнпрстфхцчшщ";
    private const string HushingAndVelar = "гкхжшщч";
    private static readonly HashSet<string> MaleNamesOnA = new(StringComparer.OrdinalIgnoreCase)
        { "Илья", "Никита", "Кузьма", "Фома", "Лука", "Савва", "Данила", "Гаврила", "Фока", "Иона" };

    /// <summary>
    /// Пол по отчеству, иначе по фамилии, иначе по имени.
    /// </summary>
    public NCL.Gender DetectGender(string fullName)
    {
        var parts = Split(fullName);
        if (parts.Length == 0)
            return NCL.Gender.Null;

        if (parts.Length >= 3)
        {
            var patronymic = parts[2].ToLowerInvariant();
            if (patronymic.EndsWith("ич") || patronymic == "оглы") return NCL.Gender.Man;
            if (patronymic.EndsWith("на") || patronymic == "кызы") return NCL.Gender.Woman;
        }

        var surname = parts[0].ToLowerInvariant();
        if (EndsWithAny(surname, "ова", "ева", "ёва", "ина", "ына", "ская", "цкая", "ая", "яя")) return NCL.Gender.Woman;
        if (EndsWithAny(surname, "ов", "ев", "ёв", "ин", "ын", "ский", "цкий", "ой", "ый", "ий")) return NCL.Gender.Man;

        if (parts.Length >= 2)
        {
            var name = parts[1];
            if (MaleNamesOnA.Contains(name)) return NCL.Gender.Man;
            var n = name.ToLowerInvariant();
            if (n.EndsWith("а") || n.EndsWith("я")) return NCL.Gender.Woman;
            return NCL.Gender.Man;
        }

        return NCL.Gender.Null;
    }

    /// <summary>
    /// ФИО в заданном падеже; слова после третьего и пол Null оставляют без изменения.
    /// </summary>
    public string QFullName(string fullName, NCL.Padeg padeg, NCL.Gender gender)
    {
        if (string.IsNullOrWhiteSpace(fullName) || padeg == NCL.Padeg.IMENITLN)
            return fullName;

        if (gender == NCL.Gender.Null)
            gender = DetectGender(fullName);
        var woman = gender == NCL.Gender.Woman;

        var parts = Split(fullName);
        // Unlike the library, which declines into every case, this stub has only genitive rules:
        // simple ending rules for the first three words, with each hyphenated piece declined on
        // its own.
        for (var i = 0; i < parts.Length && i < 3; i++)
        {
            parts[i] = string.Join("-", parts[i].Split('-').Select(p => i switch
            {
                0 => SurnameRod(p, woman),
                1 => NameRod(p, woman),
                _ => PatronymicRod(p, woman)
            }));
        }

        return string.Join(" ", parts);
    }

    private static string SurnameRod(string w, bool woman)
    {
        var l = w.ToLowerInvariant();
        if (woman)
        {
            if (EndsWithAny(l, "ова", "ева", "ёва", "ина", "ына")) return Cut(w, 1, "ой");
            if (l.EndsWith("ая")) return Cut(w, 2, "ой");
            if (l.EndsWith("яя")) return Cut(w, 2, "ей");
            if (l.EndsWith("а")) return Cut(w, 1, AfterHushing(l, 1) ? "и" : "ы");
            if (l.EndsWith("я")) return Cut(w, 1, "и");
            return w;
        }

        if (EndsWithAny(l, "ых", "их", "о", "е", "э", "и", "у", "ю")) return w;
        if (EndsWithAny(l, "ий", "ый", "ой") && l.Length > 3) return Cut(w, 2, "ого");
        if (l.EndsWith("а")) return Cut(w, 1, AfterHushing(l, 1) ? "и" : "ы");
        if (l.EndsWith("я")) return Cut(w, 1, "и");
        if (l.EndsWith("ь") || l.EndsWith("й")) return Cut(w, 1, "я");
        if (Consonants.Contains(l[l.Length - 1])) return Cut(w, 0, "а");
        return w;
    }

    private static string NameRod(string w, bool woman)
    {
        var l = w.ToLowerInvariant();
        switch (l)
        {
            case "павел": return Cut(w, 2, "ла");
            case "лев": return Cut(w, 2, "ьва");
            case "пётр":
            case "петр": return Cut(w, 0, "а").Replace('ё', 'е').Replace('Ё', 'Е');
        }

        if (l.EndsWith("ия")) return Cut(w, 1, "и");
        if (l.EndsWith("а")) return Cut(w, 1, AfterHushing(l, 1) ? "и" : "ы");
        if (l.EndsWith("я")) return Cut(w, 1, "и");
        if (woman)
            return l.EndsWith("ь") ? Cut(w, 1, "и") : w;
        if (l.EndsWith("ь") || l.EndsWith("й")) return Cut(w, 1, "я");
        if (Consonants.Contains(l[l.Length - 1])) return Cut(w, 0, "а");
        return w;
    }

    private static string PatronymicRod(string w, bool woman)
    {
        var l = w.ToLowerInvariant();
        if (l.EndsWith("ич")) return Cut(w, 0, "а");
        if (l.EndsWith("на")) return Cut(w, 1, "ы");
        return w;
    }

    private static string[] Split(string s) =>
        (s ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

    private static bool EndsWithAny(string s, params string[] endings) => endings.Any(s.EndsWith);

    private static bool AfterHushing(string lower, int endingLength) =>
        lower.Length > endingLength && HushingAndVelar.Contains(lower[lower.Length - endingLength - 1]);

    /// <summary>
    /// Drops the last <paramref name="cut"/> letters and adds the ending in the word's letter case.
    /// </summary>
    private static string Cut(string w, int cut, string ending) => w.Substring(0, w.Length - cut) + Case(w, ending);

    private static string Case(string w, string ending) =>
        w.Length > 1 && w.ToUpperInvariant() == w ? ending.ToUpperInvariant() : ending;
}
