/*
 * Stand-in for the one HarmonyX member the plugin calls: BepInEx ships HarmonyX, whose
 * Harmony.PatchAll(Type) applies the patches of one class. It hands on to the served Lib.Harmony.
 */
using System;

namespace HarmonyLib
{
    public static class HarmonyX
    {
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}
