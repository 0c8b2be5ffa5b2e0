/*
 * Runs OnGUI through the host and checks the banner lines that the stub GUI records. The banner
 * must appear only while the galaxy-select screen is active, and its wording must follow Area and
 * ProtectMinutes. The two toggles must switch Area and save it to the cfg, and an exception thrown
 * while drawing must be logged a single time.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace FoglessFoothold.Tests;

public class BannerTests : Host
{
    [Fact]
    public void BannerIsDrawnOnlyOnTheGalaxySelectScreen()
    {
        Start();
        Assert.Contains("label (1356, 28, 536x27) Fogless Foothold is on", Draw());
        UIRoot.instance.galaxySelect.active = false;
        Assert.Empty(Draw());
    }

    [Theory]
    [InlineData("StartingPlanet", 90, "• For the first 1.5 hours of game time, Dark Fog relays won't land on your starting planet", "• Other planets and space attacks are unchanged.")]
    [InlineData("StartingSystem", 120, "• For the first 2 hours of game time, Dark Fog relays won't land on any planet in your starting system", "• Other star systems and space attacks are unchanged.")]
    [InlineData("StartingSystem", 0, null, "• No Dark Fog bases on any planet in your starting system")]
    public void LinesFollowAreaAndMinutes(string area, int minutes, string timed, string other)
    {
        // With ProtectMinutes 0 there is no timed line, so the text must not mention hours of game
        // time anywhere.
        Start($"[General]\nProtectMinutes = {minutes}\nArea = {area}\n");
        string text = string.Join("\n", Draw());
        Assert.Contains(other, text);
        Assert.Equal(timed != null, text.Contains("hours of game time"));
        if (timed != null)
        {
            Assert.Contains(timed, text);
        }
    }

    [Fact]
    public void TogglesSwitchAreaAndOnlyOneStaysChosen()
    {
        Start();
        GUI.Click = "Starting planet";
        Draw();
        Assert.Equal(ProtectArea.StartingPlanet, Plugin.Area.Value);
        GUI.Click = "Whole starting system";
        Draw();
        Assert.Equal(ProtectArea.StartingSystem, Plugin.Area.Value);
        Assert.Contains("Area = StartingSystem", Cfg);
        // This pass comes after the click, so the whole-system toggle is recorded as checked at
        // its fixed rect.
        Assert.Contains("toggle (1628, 55, 264x30) [x] Whole starting system", Draw());
        GUI.Click = "Starting planet";
        Draw();
        Assert.Equal(ProtectArea.StartingPlanet, Plugin.Area.Value);
    }

    [Fact]
    public void AFailingDrawIsLoggedOnce()
    {
        Start();
        // With Area null, drawing fails with a NullReferenceException, and the second Draw must
        // not add another log entry for it.
        Plugin.Area = null;
        Draw();
        Draw();
        Assert.Single(Regex.Matches(Log.ToString(), "banner: System.NullReferenceException"));
    }
}
