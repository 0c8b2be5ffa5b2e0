using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FoglessFoothold;
using HarmonyLib;
using UnityEngine;
using Xunit;

// Plugin's config, Localizer's table cache and the stand-in game are static, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FoglessFoothold.Tests;

// Does the host's part, as the example does: each test gets its own working directory (and so its
// own .cfg), a fresh galaxy of two stars with three and two planets, birth planet 102, and a console
// log; Dispose takes the patches and the cached tables away again.
public abstract class Host : IDisposable
{
    private readonly string home = Directory.GetCurrentDirectory();
    private readonly string dir = Directory.CreateTempSubdirectory().FullName;
    private readonly TextWriter console = Console.Out;
    protected readonly StringWriter Log = new();
    protected Plugin Plugin;

    protected Host()
    {
        Directory.SetCurrentDirectory(dir);
        Console.SetOut(Log);
        GameMain.gameTick = 0;
        GameMain.galaxy = new GalaxyData
        {
            birthStarId = 1,
            birthPlanetId = 102,
            stars = new[] { new StarData { id = 1, planetCount = 3 }, new StarData { id = 2, planetCount = 2 } },
        };
        UIRoot.instance = new UIRoot { galaxySelect = new UIGalaxySelect { active = true } };
        Localization.CurrentLanguageLCID = 1033;
        GUI.Drawn.Clear();
        GUI.Click = null;
    }

    internal static Dictionary<Localizer.Lang, Dictionary<string, string>> Tables =>
        (Dictionary<Localizer.Lang, Dictionary<string, string>>)typeof(Localizer)
            .GetField("tables", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    private const string CfgPath = "BepInEx/config/" + Plugin.Guid + ".cfg";

    protected static string Cfg => File.ReadAllText(CfgPath);

    protected void Start(string cfg = null)
    {
        if (cfg != null)
        {
            Directory.CreateDirectory("BepInEx/config");
            File.WriteAllText(CfgPath, cfg);
        }

        Plugin = new Plugin();
        Plugin.SendMessage("Awake");
    }

    protected List<string> Draw()
    {
        GUI.Drawn.Clear();
        Plugin.SendMessage("OnGUI");
        return GUI.Drawn;
    }

    public void Dispose()
    {
        new Harmony(Plugin.Guid).UnpatchAll(Plugin.Guid);
        Tables.Clear();
        Console.SetOut(console);
        Directory.SetCurrentDirectory(home);
        Directory.Delete(dir, true);
    }
}
