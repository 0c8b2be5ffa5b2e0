/*
 * Chooses display text by the game's language. English and Chinese text come straight from each
 * call. Other languages look up the English text in a per-language table that is loaded once from
 * embedded resources; for a template, the lookup uses its format string with numbered holes.
 * Template turns one interpolated string into a composite format string and an argument list, so a
 * translated format can be filled with the values from the English call. Current reads the game's
 * language ID on every call, so a language switch shows up on the next draw.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace FoglessFoothold;

// Display text: English and Chinese are given at each call; other languages
// come from embedded resources named *.lang.<code>.txt, in this format:
//
//     en: English string, used as the key
//     tr: Translated string
//
// Missing entries fall back to English.
//
// Templates mirror string interpolation and stay inside one call: each hole
// adds its value to a format string and an argument list, so both languages
// fill in the same values:
//
//     Localizer.Translate($"{core} needs {rate:F1}/s at least.",
//         $"{core}至少需要{rate:F1}/s。")
internal static class Localizer
{
    /// <summary>
    /// The order must match Codes, which is indexed by (int)Lang.
    /// </summary>
    public enum Lang
    {
        English,
        Chinese,
        French,
        German,
        Japanese,
        Korean,
        Spanish,
        Russian,
    }

    [InterpolatedStringHandler]
    public struct Template
    {
        private readonly StringBuilder format;
        private readonly List<object> args;

        /// <summary>
        /// A Template is built for each $"..." passed where a Template is expected, and the
        /// capacity allows about four characters per hole.
        /// </summary>
        public Template(int literalLength, int formattedCount)
        {
            this.format = new StringBuilder(literalLength + formattedCount * 4);
            this.args = new List<object>(formattedCount);
        }

        /// <summary>
        /// Literal braces are doubled so string.Format reads them as text; "a{b" becomes "a{{b".
        /// </summary>
        public void AppendLiteral(string s) => this.format.Append(s.Replace("{", "{{").Replace("}", "}}"));

        public void AppendFormatted<T>(T value) => this.AppendFormatted(value, 0, null);

        public void AppendFormatted<T>(T value, string format) => this.AppendFormatted(value, 0, format);

        public void AppendFormatted<T>(T value, int alignment) => this.AppendFormatted(value, alignment, null);

        /// <summary>
        /// Each hole becomes {index[,alignment][:format]}, with the index taken from the number of
        /// args so far. $"{core} needs {rate:F1}/s" gives "{0} needs {1:F1}/s" with args [core,
        /// rate].
        /// </summary>
        public void AppendFormatted<T>(T value, int alignment, string format)
        {
            this.format.Append('{').Append(this.args.Count.ToString(CultureInfo.InvariantCulture));
            if (alignment != 0)
            {
                this.format.Append(',').Append(alignment.ToString(CultureInfo.InvariantCulture));
            }

            if (format != null)
            {
                this.format.Append(':').Append(format);
            }

            this.format.Append('}');
            this.args.Add(value);
        }

        /// <summary>
        /// The null checks cover a default Template, whose builder and list are null; such a
        /// template formats as an empty string.
        /// </summary>
        public string Format => this.format?.ToString() ?? string.Empty;
        public object[] Args => this.args?.ToArray() ?? new object[0];
        /// <summary>
        /// Values are formatted with the current culture, so number formats follow the player's
        /// locale.
        /// </summary>
        public string Text() => string.Format(CultureInfo.CurrentCulture, this.Format, this.Args);
    }

    public static Lang Current
    {
        get
        {
            try
            {
                // A language ID missing from ByLcid, or any exception while reading it, falls back
                // to English.
                return ByLcid.TryGetValue(Localization.CurrentLanguageLCID, out Lang lang) ? lang : Lang.English;
            }
            catch
            {
                return Lang.English;
            }
        }
    }

    public static bool Zh => Current == Lang.Chinese;

    /// <summary>
    /// Other languages look up en after line breaks are normalized, and a missing key returns en
    /// unchanged.
    /// </summary>
    public static string Translate(string en, string zh)
    {
        Lang lang = Current;
        if (lang == Lang.English)
        {
            return en;
        }

        if (lang == Lang.Chinese)
        {
            return zh;
        }

        Dictionary<string, string> table = Table(lang);
        return table.TryGetValue(Key(en), out string tr) ? tr : en;
    }

    // The same interpolated template, inline under English (no key to build)
    // and a translation when one exists.
    public static string Translate(Template en, Template zh)
    {
        Lang lang = Current;
        if (lang == Lang.English)
        {
            return en.Text();
        }

        if (lang == Lang.Chinese)
        {
            return zh.Text();
        }

        Dictionary<string, string> table = Table(lang);
        // The key is the English format string, so a translated entry must use the same {0}, {1}
        // holes; the values always come from en, and zh is used only under Chinese.
        if (table.TryGetValue(Key(en.Format), out string fill))
        {
            try
            {
                // If a translation's holes don't fit the arguments, for example "{2}" with two
                // args, FormatException is thrown and the English text is used.
                return string.Format(CultureInfo.CurrentCulture, fill, en.Args);
            }
            catch (System.FormatException)
            {
            }
        }

        return en.Text();
    }

    // AI-translation credit for the active language ("" under English).
    public static string Note => Current switch
    {
        Lang.Chinese => "中文由 AI 语言模型生成，尽力而为。",
        Lang.French => "Traduction française générée par un modèle de langage IA, au mieux.",
        Lang.German => "Deutsche Übersetzung von einem KI-Sprachmodell erstellt, nach bestem Bemühen.",
        Lang.Japanese => "日本語は AI 言語モデルによる翻訳です（ベストエフォート）。",
        Lang.Korean => "한국어는 AI 언어 모델이 번역했습니다(최선을 다한 번역).",
        Lang.Spanish => "Traducción al español generada por un modelo de lenguaje de IA, lo mejor posible.",
        Lang.Russian => "Русский перевод сделан языковой моделью ИИ, насколько это возможно.",
        _ => "",
    };

    // Three sizes below the skin's label, at least 9; rebuilt when that size
    // changes, since skin.label is only valid inside OnGUI.
    private static GUIStyle noteStyle;

    public static void DrawNote()
    {
        string text = Note;
        if (text.Length == 0)
        {
            return;
        }

        // A 14 pt label gives 11, while a 10 pt label or a fontSize of 0 gives the floor of 9.
        int size = Mathf.Max(9, GUI.skin.label.fontSize - 3);
        // noteFor records the size the cached style was built for, and a change rebuilds the
        // style.
        if (noteStyle == null || noteFor != size)
        {
            noteStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = size,
                wordWrap = true,
                fontStyle = FontStyle.Italic,
            };
            noteStyle.normal.textColor = new Color(0.72f, 0.72f, 0.72f, 0.85f);
            noteFor = size;
        }

        GUILayout.Label(text, noteStyle);
    }

    // Resource language codes, indexed by Lang.
    private static readonly string[] Codes =
    {
        "en", "zh", "fr", "de", "ja", "ko", "es", "ru",
    };

    /// <summary>
    /// These are the language IDs the game reports, each mapped to its Lang; any other ID reads as
    /// English.
    /// </summary>
    private static readonly Dictionary<int, Lang> ByLcid = new()
    {
        { 1033, Lang.English },
        { 2052, Lang.Chinese },
        { 1036, Lang.French },
        { 1031, Lang.German },
        { 1041, Lang.Japanese },
        { 1042, Lang.Korean },
        { 3082, Lang.Spanish },
        { 1049, Lang.Russian },
    };

    private static int noteFor = -1;
    /// <summary>
    /// The lock in Table guards this cache, so each language is loaded at most once.
    /// </summary>
    private static readonly Dictionary<Lang, Dictionary<string, string>> tables = new();

    /// <summary>
    /// Parse splits on \n and trims \r, so resource keys never hold \r\n; call-site text is brought
    /// to the same form here.
    /// </summary>
    private static string Key(string en) => en.Replace("\r\n", "\n");

    private static Dictionary<string, string> Table(Lang l)
    {
        lock (tables)
        {
            if (tables.TryGetValue(l, out Dictionary<string, string> cached))
            {
                return cached;
            }

            // The table is cached before loading, so a missing or failing resource leaves an empty
            // table that is never retried, and every lookup falls back to English.
            Dictionary<string, string> table = new Dictionary<string, string>();
            tables[l] = table;
            try
            {
                Assembly assembly = typeof(Localizer).Assembly;
                string suffix = ".lang." + Codes[(int)l] + ".txt";
                // Every resource with the suffix is merged into one table, and a later file
                // overwrites duplicate keys.
                foreach (string name in assembly.GetManifestResourceNames())
                {
                    if (name.EndsWith(suffix, System.StringComparison.Ordinal))
                    {
                        using Stream stream = assembly.GetManifestResourceStream(name);
                        using StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                        Parse(reader.ReadToEnd(), table);
                    }
                }
            }
            catch
            {
            }

            return table;
        }
    }

    /// <summary>
    /// An "en: " line sets the pending key, and the next "tr: " line stores the pair. A tr with no
    /// pending key is ignored, and a second en replaces the pending key. An empty translation is
    /// skipped so it falls back to English, and all other lines are ignored.
    /// </summary>
    internal static void Parse(string text, Dictionary<string, string> into)
    {
        string pending = null;
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            if (line.StartsWith("en: ", System.StringComparison.Ordinal))
            {
                pending = Unescape(line.Substring(4));
            }
            else if (line.StartsWith("tr: ", System.StringComparison.Ordinal) && pending != null)
            {
                string tr = Unescape(line.Substring(4));
                if (tr.Length > 0)
                {
                    into[pending] = tr;
                }

                pending = null;
            }
        }
    }

    /// <summary>
    /// \n and \t become a newline and a tab, and any other escaped character is kept as-is, so \\
    /// gives one backslash; a lone trailing backslash is kept.
    /// </summary>
    private static string Unescape(string s)
    {
        if (s.IndexOf('\\') < 0)
        {
            return s;
        }

        StringBuilder b = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '\\' && i + 1 < s.Length)
            {
                char c = s[++i];
                b.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
            }
            else
            {
                b.Append(s[i]);
            }
        }

        return b.ToString();
    }
}
