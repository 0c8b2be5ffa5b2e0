using System.Linq;
using Xunit;

namespace FoglessFoothold.Tests;

public class PluginTests : Host
{
    [Fact]
    public void AwakeBindsDefaultsAndReadsBackTheCfg()
    {
        Start();
        Assert.Equal(120f, Plugin.ProtectMinutes.Value);
        Assert.Equal(ProtectArea.StartingPlanet, Plugin.Area.Value);
        Assert.Contains("Area = StartingPlanet", Cfg);
        Assert.Contains("protecting StartingPlanet for 120 game minutes", Log.ToString());

        Start("[General]\nProtectMinutes = 30\nArea = StartingSystem\n");
        Assert.Equal(30f, Plugin.ProtectMinutes.Value);
        Assert.Equal(ProtectArea.StartingSystem, Plugin.Area.Value);
    }

    [Theory]
    [InlineData("StartingPlanet", 102, new[] { 101, 103, 201, 202 })]
    [InlineData("StartingSystem", 102, new[] { 201, 202 })]
    [InlineData("StartingSystem", 0, new[] { 101, 102, 103, 201, 202 })]
    public void NativeRelaysOnTheCoveredAreaAreRemoved(string area, int birthPlanet, int[] left)
    {
        Start("[General]\nArea = " + area + "\n");
        // birthStarId stays 1 in the host, yet with birth planet 0 no relay is expected to go,
        // even when the whole system is covered.
        GameMain.galaxy.birthPlanetId = birthPlanet;
        EnemyDFHiveSystem hive = new EnemyDFHiveSystem { galaxy = GameMain.galaxy, sector = new SpaceSector(), hiveAstroId = 1000001 };
        hive.CreateNativeRelays();
        // Removed relays leave null slots in the pool, so the check reads slots up to cursor and
        // skips the nulls.
        Assert.Equal(left, hive.relays.buffer.Take(hive.relays.cursor).Where(r => r != null).Select(r => r.targetAstroId));
    }

    // The cutoff is 120 minutes, tick 432000; a relay that finds a place keeps its searchAstroId.
    [Theory]
    [InlineData("StartingPlanet", 431999, 0, 102, false)]
    [InlineData("StartingPlanet", 432000, 0, 102, true)]
    [InlineData("StartingPlanet", 0, 0, 101, true)]
    [InlineData("StartingSystem", 0, 0, 101, false)]
    [InlineData("StartingSystem", 0, 0, 100, true)]
    [InlineData("StartingSystem", 0, 0, 201, true)]
    [InlineData("StartingPlanet", 0, 5, 102, true)]
    [InlineData("StartingPlanet", 0, 0, 0, false)]
    public void LandingSearchIsCancelledOnTheCoveredAreaBeforeTheCutoff(string area, long tick, int marker, int astro, bool found)
    {
        Start("[General]\nArea = " + area + "\n");
        GameMain.gameTick = tick;
        // 432000 is 120 minutes × 60 seconds × 60 ticks. Astro 100 does not count as part of star
        // 1's system, a nonzero dstMarkerId lets the search go on, and astro 0 finds nothing at
        // any tick.
        DFRelayComponent relay = new DFRelayComponent { id = 1, dstMarkerId = marker, searchAstroId = astro };
        Assert.Equal(found, relay.SearchTargetPlaceProcess());
        Assert.Equal(found ? astro : 0, relay.searchAstroId);
    }
}
