/*
 * Stand-in for the game's own classes that the plugin reads or patches; the game is a host program
 * and is not rebuilt. A hive's native relays are one relay per planet of its galaxy, and a relay's
 * landing search finds a place whenever it has an astro to search.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public static class GameMain
{
    public static long gameTick;
    public static GalaxyData galaxy;
}

public class GalaxyData
{
    public int birthStarId;
    public int birthPlanetId;
    public StarData[] stars = new StarData[0];
}

// A planet's astro id is the star's id times 100 plus its index from 1.
public class StarData
{
    public int id;
    public int planetCount;
}

public class DFRelayComponent
{
    public int id;
    public int enemyId;
    public int targetAstroId;
    public int dstMarkerId;
    public int searchAstroId;

    // Patched methods are kept out of line, so that every call reaches the patch.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool SearchTargetPlaceProcess() => searchAstroId != 0;

    public void ResetSearchStates() => searchAstroId = 0;
}

public class DataPool<T> where T : class
{
    public T[] buffer = new T[1];
    public int cursor = 1;

    public int Add(T item)
    {
        if (cursor == buffer.Length)
        {
            System.Array.Resize(ref buffer, buffer.Length * 2);
        }

        buffer[cursor] = item;
        return cursor++;
    }

    public void Remove(int id) => buffer[id] = null;
}

public class SpaceSector
{
    // The hive that owns each enemy id; ids start at 1.
    private readonly List<EnemyDFHiveSystem> owners = new List<EnemyDFHiveSystem> { null };

    public int AddEnemy(EnemyDFHiveSystem hive)
    {
        owners.Add(hive);
        return owners.Count - 1;
    }

    // Frees the relay of that enemy from its hive's pool.
    public void RemoveEnemyFinal(int enemyId)
    {
        DataPool<DFRelayComponent> relays = owners[enemyId].relays;
        owners[enemyId] = null;
        for (int i = 1; i < relays.cursor; i++)
        {
            if (relays.buffer[i]?.enemyId == enemyId)
            {
                relays.Remove(i);
            }
        }
    }
}

public class EnemyDFHiveSystem
{
    public GalaxyData galaxy;
    public SpaceSector sector;
    public int hiveAstroId;
    public DataPool<DFRelayComponent> relays = new DataPool<DFRelayComponent>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateNativeRelays()
    {
        foreach (StarData star in galaxy.stars)
        {
            for (int p = 1; p <= star.planetCount; p++)
            {
                DFRelayComponent relay = new DFRelayComponent { enemyId = sector.AddEnemy(this), targetAstroId = star.id * 100 + p };
                relay.id = relays.Add(relay);
            }
        }
    }
}

public class UIRoot
{
    public static UIRoot instance;
    public UIGalaxySelect galaxySelect;
}

public class UIGalaxySelect
{
    public bool active;
}

public static class Localization
{
    public static int CurrentLanguageLCID = 1033;
}
