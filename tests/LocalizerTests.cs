/*
 * Checks Localizer in three ways. The game's LCID must pick the banner language, with English for
 * an LCID that has no table. Translate must fill a translated template with the values of an
 * interpolated English string, or fall back to the English text. Parse must read en/tr line pairs
 * and their escapes.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace FoglessFoothold.Tests;

public class LocalizerTests : Host
{
    // 1034 is a language the game may report but the plugin has no text for.
    [Theory]
    [InlineData(2052, "Fogless Foothold 已启用", "中文由 AI 语言模型生成，尽力而为。")]
    [InlineData(1036, "Fogless Foothold est actif", "• Pendant les 2 premières heures de jeu, les relais de la Brume noire ne se poseront pas sur votre planète de départ, sauf si une balise holographique les appelle.")]
    [InlineData(1034, "Fogless Foothold is on", "• To play without it, disable Fogless Foothold in your mod manager.")]
    public void TheLcidChoosesTheBannerLanguage(int lcid, string heading, string last)
    {
        Localization.CurrentLanguageLCID = lcid;
        Start();
        List<string> drawn = Draw();
        Assert.EndsWith(heading, drawn[0]);
        Assert.Contains(drawn, d => d.EndsWith(last));
    }

    [Fact]
    public void TranslatedTemplatesTakeTheEnglishValuesOrFallBackToEnglish()
    {
        Localization.CurrentLanguageLCID = 1036;
        // The French table has no entry for this string, so the English argument comes back, not
        // the Chinese one.
        Assert.Equal("not in the table", Localizer.Translate("not in the table", "不在表中"));
        // The first translation swaps the two placeholders. The second uses {2}, which its English
        // template has no value for, and for that one the English text is expected.
        Localizer.Parse("en: {0} needs {1} relays\ntr: {1} relais pour {0}\nen: {0} of {1}\ntr: {2} de {0}\n", Tables[Localizer.Lang.French]);
        string hive = "hive";
        int count = 3;
        Assert.Equal("3 relais pour hive", Localizer.Translate($"{hive} needs {count} relays", $"{hive}需要{count}个中继站"));
        Assert.Equal("hive of 3", Localizer.Translate($"{hive} of {count}", $"{count}中的{hive}"));
    }

    [Fact]
    public void ParseStoresPendingPairsAndUnescapes()
    {
        Dictionary<string, string> table = new Dictionary<string, string>();
        // A tr with no pending en is skipped, and a later en replaces the pending one. An empty tr
        // and a tr after a stored pair are dropped. Escapes turn into newline, tab and backslash,
        // an unknown escape keeps the bare character, and a trailing backslash stays.
        Localizer.Parse("tr: no key\nen: replaced\nen: a\\nb\\t\\\\c\\\r\ntr: x\\qy\\\nen: empty\ntr: \ntr: late\n# other\n", table);
        Assert.Equal(new Dictionary<string, string> { ["a\nb\t\\c\\"] = "xqy\\" }, table);
    }
}
