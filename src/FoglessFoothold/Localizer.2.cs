/*
 * Picks the UI language from the game's current language id and returns text in it. English and
 * Chinese come straight from the caller, while other languages look up the English text in tables
 * read from embedded resources. Template splits an interpolated string into a format pattern and
 * its values, so a translated pattern can reorder the holes and is still filled with the English
 * values. Each language's table is parsed on first use and cached, including an empty table when
 * nothing loads. Note and DrawNote add a line crediting machine translation for every language
 * except English.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace FoglessFoothold
{
    /// <summary>
    /// Mod language follows the game's Localization.CurrentLanguageLCID at the time a UI is drawn:
    /// English, 中文 (zh-CN), Français, Deutsch, 日本語, 한국어, Español or Русский. Console logs stay English.
    ///
    /// Pass the English text and its Chinese translation. Other languages look the English text up in the
    /// embedded translation tables; unknown text is shown in English.
    /// </summary>
    internal static class Localizer
    {
        public enum Lang { English, Chinese, French, German, Japanese, Korean, Spanish, Russian }

        /// <summary>
        /// Any language id not listed here is treated as English by Current.
        /// </summary>
        private static readonly Dictionary<int, Lang> ByLcid = new Dictionary<int, Lang>
        {
            { 1033, Lang.English },  // en-US
            { 2052, Lang.Chinese },  // zh-CN / zh-Hans
            { 1036, Lang.French },   // fr-FR
            { 1031, Lang.German },   // de-DE
            { 1041, Lang.Japanese }, // ja-JP
            { 1042, Lang.Korean },   // ko-KR
            { 3082, Lang.Spanish },  // es-ES
            { 1049, Lang.Russian },  // ru-RU
        };
        /// <summary>
        /// Indexed by (int)Lang, so its order must match the enum; each code selects the resources
        /// whose names end in ".lang.&lt;code&gt;.txt".
        /// </summary>
        private static readonly string[] Codes = { "en", "zh", "fr", "de", "ja", "ko", "es", "ru" };

        /// <summary>
        /// Composed translation template: the literal pieces and the formatted holes are
        /// collected separately into a string.Format pattern and its arguments, so a
        /// translation can place the values in its own word order.
        ///
        /// <code>Localizer.Translate($"Detected {count} planets ({color} markers){note}",
        ///             $"检测到 {count} 颗行星（{color} 标记）{note}")</code>
        /// A hole may be formatted: <c>{value:0.##}</c>.
        /// </summary>
        [InterpolatedStringHandler]
        public struct Template
        {
            private readonly StringBuilder format;
            private readonly List<object> args;

            // The compiler calls this first, with the handler's own arguments.
            public Template(int literalLength, int formattedCount)
            {
                // Capacity estimate: the literal text plus about four characters for each hole
                // such as "{0}".
                format = new StringBuilder(literalLength + formattedCount * 4);
                args = new List<object>(formattedCount);
            }

            public void AppendLiteral(string s) =>
                // Braces in literal text are doubled so string.Format treats them as plain text.
                format.Append(s.Replace("{", "{{").Replace("}", "}}"));

            public void AppendFormatted<T>(T value) => AppendFormatted(value, 0, null);
            public void AppendFormatted<T>(T value, string format) => AppendFormatted(value, 0, format);
            public void AppendFormatted<T>(T value, int alignment) => AppendFormatted(value, alignment, null);

            // The holes are numbered by argument order, so a translation can use the
            // values in any sequence it likes.
            public void AppendFormatted<T>(T value, int alignment, string format)
            {
                // $"For the first {hours:0.#} hours" builds the pattern "For the first {0:0.#}
                // hours" with args [hours], and a second hole would become {1}.
                this.format.Append('{').Append(args.Count.ToString(CultureInfo.InvariantCulture));
                if (alignment != 0) this.format.Append(',').Append(alignment.ToString(CultureInfo.InvariantCulture));
                if (format != null) this.format.Append(':').Append(format);
                this.format.Append('}');
                args.Add(value);
            }

            /// <summary>
            /// A default Template has no builder or list, so these give an empty pattern and no
            /// arguments instead of throwing.
            /// </summary>
            public string Format => format?.ToString() ?? "";
            public object[] Args => args?.ToArray() ?? new object[0];
            public string Text() => string.Format(CultureInfo.CurrentCulture, Format, Args);
        }

        public static Lang Current
        {
            get
            {
                // Any exception while reading the game's language falls back to English.
                try { return ByLcid.TryGetValue(Localization.CurrentLanguageLCID, out var l) ? l : Lang.English; }
                catch { return Lang.English; }
            }
        }

        /// <summary>True when the game language is Chinese.</summary>
        public static bool Zh => Current == Lang.Chinese;

        public static string Translate(string en, string zh)
        {
            var lang = Current;
            if (lang == Lang.English) return en;
            if (lang == Lang.Chinese) return zh;
            // Other languages look up the English text with its line endings normalised, and a
            // missing entry shows the English text.
            return Table(lang).TryGetValue(Key(en), out var s) ? s : en;
        }

        /// <summary>
        /// Composed translation: the English template's format is the lookup key, and the translated
        /// format is filled with the English template's values.
        /// </summary>
        public static string Translate(Template en, Template zh)
        {
            var lang = Current;
            if (lang == Lang.English)
                return en.Text();

            if (lang == Lang.Chinese)
                return zh.Text();

            // The key is the English pattern with numbered holes, so a table entry is written
            // against text such as "{0:0.#}" and not against the final values.
            if (Table(lang).TryGetValue(Key(en.Format), out var fmt))
            {
                // A translation that uses {1} when English supplies only one value throws
                // FormatException, and the English text is returned.
                try { return string.Format(CultureInfo.CurrentCulture, fmt, en.Args); }
                catch (FormatException)
                {
                    // A malformed translation falls back to English.
                }
            }
            return en.Text();
        }

        /// <summary>
        /// A credit line shown under non-English UI text - these translations come from a machine,
        /// so be honest about it. Empty in English.
        /// </summary>
        public static string Note
        {
            get
            {
                switch (Current)
                {
                    case Lang.Chinese: return "中文由 AI 语言模型生成，尽力而为。";
                    case Lang.French: return "Traduction française générée par un modèle de langage IA, au mieux.";
                    case Lang.German: return "Deutsche Übersetzung von einem KI-Sprachmodell erstellt, nach bestem Bemühen.";
                    case Lang.Japanese: return "日本語は AI 言語モデルによる翻訳です（ベストエフォート）。";
                    case Lang.Korean: return "한국어는 AI 언어 모델이 번역했습니다(최선을 다한 번역).";
                    case Lang.Spanish: return "Traducción al español generada por un modelo de lenguaje de IA, lo mejor posible.";
                    case Lang.Russian: return "Русский перевод сделан языковой моделью ИИ, насколько это возможно.";
                    default: return "";
                }
            }
        }

        private static GUIStyle noteStyle;
        /// <summary>
        /// -1 matches no real font size, so the first call always builds the style.
        /// </summary>
        private static int noteFor = -1;

        /// <summary>
        /// Draw the <see cref="Note"/> as a small, wrapping, italic line.
        /// </summary>
        public static void DrawNote()
        {
            var text = Note;
            if (text.Length == 0) return;
            // The note font is three points smaller than the skin's label font but at least 9, and
            // the style is rebuilt whenever that size changes.
            int size = Mathf.Max(9, GUI.skin.label.fontSize - 3);
            if (noteStyle == null || noteFor != size)
            {
                noteStyle = new GUIStyle(GUI.skin.label) { fontSize = size, wordWrap = true, fontStyle = FontStyle.Italic };
                noteStyle.normal.textColor = new Color(.72f, .72f, .72f, .85f);
                noteFor = size;
            }
            GUILayout.Label(text, noteStyle);
        }

        /// <summary>
        /// The translation lookup key: the English text with Windows line endings normalised to "\n".
        /// </summary>
        private static string Key(string en) => en.Replace("\r\n", "\n");

        private static readonly Dictionary<Lang, Dictionary<string, string>> tables = new Dictionary<Lang, Dictionary<string, string>>();

        private static Dictionary<string, string> Table(Lang l)
        {
            // The lock makes the check and load happen once per language even when several threads
            // call in.
            lock (tables)
            {
                if (tables.TryGetValue(l, out var t))
                    return t;

                t = new Dictionary<string, string>();
                // The table is cached before loading, so a missing or broken resource leaves an
                // empty table that is not retried, and every lookup then falls back to English.
                tables[l] = t;

                try
                {
                    var asm = typeof(Localizer).Assembly;
                    var suffix = ".lang." + Codes[(int)l] + ".txt";
                    // Every resource with the matching suffix is merged, and a key in a later
                    // resource overwrites the same key from an earlier one.
                    foreach (var name in asm.GetManifestResourceNames())
                    {
                        if (!name.EndsWith(suffix, StringComparison.Ordinal)) continue;
                        using (var s = asm.GetManifestResourceStream(name))
                        using (var r = new StreamReader(s, Encoding.UTF8))
                            Parse(r.ReadToEnd(), t);
                    }
                }
                catch { /* missing or broken resource - fall back to English */ }

                return t;
            }
        }

        /// <summary>
        /// Reads pairs of lines: an "en: " line sets the pending key and the next "tr: " line
        /// stores its translation. A "tr: " line with no pending key is ignored, and a second "en:
        /// " line replaces the pending key. An empty translation is skipped, so the English text
        /// shows.
        /// </summary>
        internal static void Parse(string text, Dictionary<string, string> into)
        {
            string key = null;
            foreach (var raw in text.Split('\n'))
            {
                // Strips a trailing carriage return so files with Windows line endings parse the
                // same way.
                var line = raw.TrimEnd('\r');
                if (line.StartsWith("en: ", StringComparison.Ordinal))
                    key = Unescape(line.Substring(4));
                else if (line.StartsWith("tr: ", StringComparison.Ordinal) && key != null)
                {
                    var v = Unescape(line.Substring(4));
                    if (v.Length > 0) into[key] = v;
                    key = null;
                }
            }
        }

        /// <summary>
        /// A backslash followed by n becomes a newline and by t a tab. Any other escaped character
        /// is kept as itself, so a doubled backslash gives one. A backslash at the very end is
        /// kept.
        /// </summary>
        private static string Unescape(string s)
        {
            // Text without any backslash is returned unchanged without copying.
            if (s.IndexOf('\\') < 0) return s;
            var b = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    var c = s[++i];
                    b.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                }
                else b.Append(s[i]);
            }
            return b.ToString();
        }
    }
}
