/*
 * Does the host's part for one start: BepInEx creates the plugin and Unity calls Awake, a hive
 * builds its native relays, relays search for landing places at ticks around the default cutoff
 * (120 minutes, tick 432000), and one GUI pass runs on the galaxy-select screen.
 * Arguments: [LCID] [planets per star, comma-separated] [birth planet astro id];
 * the defaults are 1033, 3,2 and 102. Area and ProtectMinutes come from
 * BepInEx/config/torrevo.dsp.foglessfoothold.cfg below the working directory.
 */
using System;
using System.Linq;
using FoglessFoothold;
using UnityEngine;

Localization.CurrentLanguageLCID = args.Length > 0 ? int.Parse(args[0]) : 1033;
int[] planets = (args.Length > 1 ? args[1] : "3,2").Split(',').Select(int.Parse).ToArray();
int birth = args.Length > 2 ? int.Parse(args[2]) : 102;

Plugin plugin = new Plugin();
plugin.SendMessage("Awake");

GameMain.galaxy = new GalaxyData
{
    birthStarId = birth / 100,
    birthPlanetId = birth,
    stars = planets.Select((count, i) => new StarData { id = i + 1, planetCount = count }).ToArray(),
};
EnemyDFHiveSystem hive = new EnemyDFHiveSystem { galaxy = GameMain.galaxy, sector = new SpaceSector(), hiveAstroId = 1000001 };
hive.CreateNativeRelays();
Console.WriteLine("relay pool:");
for (int i = 1; i < hive.relays.cursor; i++)
{
    DFRelayComponent r = hive.relays.buffer[i];
    Console.WriteLine(r == null ? $"  slot {i}: removed" : $"  slot {i}: enemy {r.enemyId}, target {r.targetAstroId}");
}

Console.WriteLine("landing searches:");
foreach (long tick in new long[] { 0, 431999, 432000, 864000 })
{
    GameMain.gameTick = tick;
    Console.Write($"  tick {tick}:");
    foreach (StarData star in GameMain.galaxy.stars)
    {
        for (int p = 1; p <= star.planetCount; p++)
        {
            DFRelayComponent relay = new DFRelayComponent { id = 1, searchAstroId = star.id * 100 + p };
            Console.Write($" {star.id * 100 + p} {(relay.SearchTargetPlaceProcess() ? "found" : "cancelled")};");
        }
    }

    Console.WriteLine();
}

UIRoot.instance = new UIRoot { galaxySelect = new UIGalaxySelect { active = true } };
plugin.SendMessage("OnGUI");
Console.WriteLine("banner:");
foreach (string drawn in GUI.Drawn)
{
    Console.WriteLine("  " + drawn);
}
