/*
 * Registers as a BepInEx plugin, binds the ProtectMinutes setting and applies two Harmony
 * postfixes to the game's Dark Fog code. The first runs right after a hive creates its native
 * relays and removes those aimed at the birth planet. The second, while Protecting holds, cancels
 * a relay's search for a landing spot on the birth planet unless the relay has a destination
 * marker. OnGUI draws the start-screen banner on every GUI pass.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace FoglessFoothold
{
    [BepInPlugin(Guid, Name, Version)]
    [BepInProcess("DSPGAME.exe")]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "torrevo.dsp.foglessfoothold";
        public const string Name = "FoglessFoothold";
        public const string Version = "1.0.0";

        internal static ManualLogSource Log;
        internal static ConfigEntry<float> ProtectMinutes;
        private static bool bannerFailed;

        private void Awake()
        {
            Log = Logger;
            ProtectMinutes = Config.Bind("General", "ProtectMinutes", 120f,
                "Minutes of game time from the start of a game during which Dark Fog relays don't land on the starting planet unless summoned by a Holo Beacon. 0 = only remove the starting bases.");

            // Only the methods declared in Patches are applied.
            new Harmony(Guid).PatchAll(typeof(Patches));
            Log.LogInfo($"{Name} {Version}: starting planet protected for {ProtectMinutes.Value:0.#} game minutes");
        }

        private void OnGUI()
        {
            try { Banner.Draw(); }
            catch (Exception ex)
            {
                // Only the first failure is logged, so an error that repeats on every GUI pass
                // doesn't flood the log.
                if (!bannerFailed) { bannerFailed = true; Log.LogWarning("banner: " + ex); }
            }
        }

        /// <summary>
        /// Minutes become ticks at 3600 per minute, so the default 120 gives a cutoff at tick
        /// 432000. A setting of 0 puts the cutoff at tick 0 and ends protection from the start.
        /// </summary>
        internal static bool Protecting => GameMain.gameTick < (long)(ProtectMinutes.Value * 3600f);
    }

    internal static class Patches
    {
        /// <summary>
        /// After a hive creates its native relays, remove those that target the starting planet.
        /// </summary>
        [HarmonyPostfix, HarmonyPatch(typeof(EnemyDFHiveSystem), nameof(EnemyDFHiveSystem.CreateNativeRelays))]
        private static void CreateNativeRelays_Postfix(EnemyDFHiveSystem __instance)
        {
            // A birth planet id of 0 means none is known, and nothing is removed.
            int birth = __instance.galaxy?.birthPlanetId ?? 0;
            if (birth == 0 || __instance.relays == null || __instance.sector == null) return;

            var doomed = new List<int>();
            var buffer = __instance.relays.buffer;
            // Scans slots from 1 up to cursor. A slot counts only when its relay's id equals its
            // index, its enemyId is positive and it targets the birth planet.
            for (int i = 1; i < __instance.relays.cursor; i++)
            {
                var relay = buffer[i];
                if (relay != null && relay.id == i && relay.targetAstroId == birth && relay.enemyId > 0)
                    doomed.Add(relay.enemyId);
            }
            // Ids are collected first and removed after the scan, so removals don't change the
            // pool while it is being read.
            foreach (var enemyId in doomed)
                __instance.sector.RemoveEnemyFinal(enemyId);

            if (doomed.Count > 0)
                Plugin.Log.LogInfo($"removed {doomed.Count} starting-planet relay(s) of hive {__instance.hiveAstroId}");
        }

        /// <summary>
        /// While the protection time lasts, cancel a relay's search for a landing place on the starting
        /// planet unless it was summoned to a destination marker.
        /// </summary>
        [HarmonyPostfix, HarmonyPatch(typeof(DFRelayComponent), nameof(DFRelayComponent.SearchTargetPlaceProcess))]
        private static void SearchTargetPlaceProcess_Postfix(DFRelayComponent __instance, ref bool __result)
        {
            // A relay with a destination marker, or with no search target, is left alone.
            if (__instance.dstMarkerId > 0 || __instance.searchAstroId == 0) return;
            int birth = GameMain.galaxy?.birthPlanetId ?? 0;
            if (birth == 0 || __instance.searchAstroId != birth || !Plugin.Protecting) return;

            // Clears the relay's search state and forces the method's result to false, so no
            // landing spot on the birth planet is taken.
            __instance.ResetSearchStates();
            __result = false;
        }
    }
}
