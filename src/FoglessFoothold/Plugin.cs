/*
 * Registers the plugin with BepInEx, binds its two config entries, and applies the Harmony patches
 * in Patches. Protection has two parts. When a hive builds its native relays, those whose target
 * lies in the covered area are removed. While the game tick is below ProtectMinutes times 3600, a
 * relay's landing search on a covered planet is cancelled. Covers uses Area and the galaxy's birth
 * star and planet to decide which astro IDs count. OnGUI draws the banner on every GUI pass and
 * keeps its exceptions from escaping.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace FoglessFoothold;

/// <summary>
/// The value is stored in the config, and the banner toggles switch it between the two areas.
/// </summary>
public enum ProtectArea
{
    StartingPlanet,
    StartingSystem
}

/// <summary>
/// BepInProcess restricts loading to the game executable.
/// </summary>
[BepInPlugin(Guid, Name, Version)]
[BepInProcess("DSPGAME.exe")]
public class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// This string also serves as the Harmony instance ID.
    /// </summary>
    public const string Guid = "torrevo.dsp.foglessfoothold";
    public const string Name = "FoglessFoothold";
    public const string Version = "1.1.0";

    internal static ManualLogSource Log;
    /// <summary>
    /// The value is read live in each check, so an edit mid-game moves the end of the protection
    /// window.
    /// </summary>
    internal static ConfigEntry<float> ProtectMinutes;
    internal static ConfigEntry<ProtectArea> Area;

    private void Awake()
    {
        Log = Logger;
        ProtectMinutes = Config.Bind("General", "ProtectMinutes", 120f,
            "Minutes of game time from the start of a game during which Dark Fog relays don't land on the starting planet unless summoned by a Holo Beacon. 0 = only remove the starting bases.");
        Area = Config.Bind("General", "Area", ProtectArea.StartingPlanet,
            "What is protected (chosen with the buttons on the new-game banner): StartingPlanet = no bases on the starting planet, relays can't land there early; StartingSystem = no planetary bases anywhere in the starting system (the space hives stay), relays can't land on any planet there early.");
        // Only the methods in Patches are applied.
        new Harmony(Guid).PatchAll(typeof(Patches));
        Log.LogInfo($"{Name} {Version}: protecting {Area.Value} for {ProtectMinutes.Value:0.#} game minutes");
    }

    private static bool bannerFailed;

    // A failing banner is logged only once.
    private void OnGUI()
    {
        try
        {
            Banner.Draw();
        }
        catch (System.Exception e)
        {
            if (!bannerFailed)
            {
                bannerFailed = true;
                Log.LogWarning("banner: " + e);
            }
        }
    }

    // 3600 game ticks per game minute.
    internal static bool Protecting => GameMain.gameTick < (long)(ProtectMinutes.Value * 3600f);

    // Raw astro ids are 100 per star, planets only for planetIndex < 99, so
    // astroId / 100 is the star and astroId % 100 != 0 a planet.
    internal static bool Covers(GalaxyData galaxy, int astroId) =>
        galaxy != null && astroId > 0 && (Area.Value == ProtectArea.StartingSystem
            ? astroId % 100 != 0 && astroId / 100 == galaxy.birthStarId
            : astroId == galaxy.birthPlanetId);
}

// Keeps Dark Fog relays off the protected planets.
internal static class Patches
{
    // While protection lasts, a relay's search for a landing place on a
    // covered planet is dropped.
    [HarmonyPostfix]
    [HarmonyPatch(typeof(DFRelayComponent), nameof(DFRelayComponent.SearchTargetPlaceProcess))]
    private static void SearchTargetPlaceProcess_Postfix(DFRelayComponent __instance, ref bool __result)
    {
        // A relay that already has a destination marker, or has no search target, is left
        // untouched.
        if (__instance.dstMarkerId > 0 || __instance.searchAstroId == 0)
        {
            return;
        }

        if (!Plugin.Protecting || !Plugin.Covers(GameMain.galaxy, __instance.searchAstroId))
        {
            return;
        }

        // The search is reset and reported as failed, so the relay has to search again, and each
        // later search on a covered planet is dropped until Protecting turns false.
        __instance.ResetSearchStates();
        __result = false;
    }

    // Right after the game builds a hive's relays, delete whatever resolved on
    // the starting planet or the whole starting system.
    [HarmonyPostfix]
    [HarmonyPatch(typeof(EnemyDFHiveSystem), nameof(EnemyDFHiveSystem.CreateNativeRelays))]
    private static void CreateNativeRelays_Postfix(EnemyDFHiveSystem __instance)
    {
        GalaxyData g = __instance.galaxy;
        // Nothing is done before a birth planet is set or when the hive has no relay pool or
        // sector.
        if (g == null || g.birthPlanetId == 0 || __instance.relays == null || __instance.sector == null)
        {
            return;
        }

        // Enemy IDs are collected first and removed after the scan, so removal can't change the
        // pool while it is being walked.
        System.Collections.Generic.List<int> doomed = new System.Collections.Generic.List<int>();
        DFRelayComponent[] buffer = __instance.relays.buffer;
        // Slot 0 is unused, and a slot counts as live only when its id equals its index and it has
        // a positive enemyId.
        for (int i = 1; i < __instance.relays.cursor; i++)
        {
            DFRelayComponent r = buffer[i];
            if (r != null && r.id == i && r.enemyId > 0 && Plugin.Covers(g, r.targetAstroId))
            {
                doomed.Add(r.enemyId);
            }
        }

        foreach (int enemyId in doomed)
        {
            __instance.sector.RemoveEnemyFinal(enemyId);
        }

        if (doomed.Count > 0)
        {
            Plugin.Log.LogInfo($"removed {doomed.Count} relay(s) of hive {__instance.hiveAstroId} ({Plugin.Area.Value})");
        }
    }
}
