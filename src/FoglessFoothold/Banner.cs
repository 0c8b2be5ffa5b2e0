/*
 * Draws a box at the top right of the screen on each IMGUI pass while the galaxy select screen is
 * active. The box lists, in the current language, what protection does for the chosen area, and it
 * holds two toggle buttons that write the choice to Plugin.Area. The bullet lines depend on Area
 * and ProtectMinutes, and the time-limited line is left out when the minutes are zero. Ensure
 * builds the styles and the background texture lazily on the first draw. The layout measures the
 * total height first and then draws the same pieces in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FoglessFoothold;

// Notice shown over the galaxy select screen, with buttons that choose
// whether the starting planet or the whole starting system is protected.
internal static class Banner
{
    /// <summary>
    /// Ensure builds these once; Draw resets their font sizes on every call to follow the screen
    /// scale.
    /// </summary>
    private static GUIStyle box, title, line, button;
    private static Texture2D fill;

    /// <summary>
    /// Plugin.OnGUI calls this, and any exception is left for that caller to catch and log.
    /// </summary>
    public static void Draw()
    {
        UIRoot root = UIRoot.instance;
        if (root == null || root.galaxySelect == null || !root.galaxySelect.active)
        {
            return;
        }

        Ensure();
        // ProtectMinutes is in game minutes, so dividing by 60 gives hours for the text; the
        // default 120 gives 2, shown as "2" by the 0.# format.
        float hours = Plugin.ProtectMinutes.Value / 60f;
        string heading = Localizer.Translate("Fogless Foothold is on", "Fogless Foothold 已启用");
        bool system = Plugin.Area.Value == ProtectArea.StartingSystem;
        List<string> lines = new List<string>();
        if (!system)
        {
            lines.Add(Localizer.Translate("No Dark Fog bases on your starting planet when the game starts.",
                "开局时，起始星球上不会有黑雾基地。"));
            if (hours > 0f)
            {
                lines.Add(Localizer.Translate(
                    $"For the first {hours:0.#} hours of game time, Dark Fog relays won't land on your starting planet unless a Holo Beacon summons them.",
                    $"游戏时间的前 {hours:0.#} 小时内，黑雾中继站不会降落在起始星球上，除非被全息信标召唤。"));
            }

            lines.Add(Localizer.Translate("Other planets and space attacks are unchanged.", "其他星球和太空袭击不受影响。"));
        }
        else
        {
            lines.Add(Localizer.Translate(
                "No Dark Fog bases on any planet in your starting system when the game starts. The space hives stay.",
                "开局时，起始星系内的所有星球上都不会有黑雾基地。太空巢穴保留。"));
            if (hours > 0f)
            {
                lines.Add(Localizer.Translate(
                    $"For the first {hours:0.#} hours of game time, Dark Fog relays won't land on any planet in your starting system unless a Holo Beacon summons them.",
                    $"游戏时间的前 {hours:0.#} 小时内，黑雾中继站不会降落在起始星系内的任何星球上，除非被全息信标召唤。"));
            }

            lines.Add(Localizer.Translate("Other star systems and space attacks are unchanged.", "其他星系和太空袭击不受影响。"));
        }

        lines.Add(Localizer.Translate("To play without it, disable Fogless Foothold in your mod manager.",
            "如需原版体验，请在模组管理器中禁用 Fogless Foothold。"));

        // Note is empty under English, which makes creditH zero and leaves out the credit row.
        string credit = Localizer.Note;

        // Scale with the monitor height (the game's UI is authored at 1080p).
        float scale = Mathf.Max(1f, Screen.height / 1080f);
        // At a 2160 px tall screen scale is 2, so the box wants 1120 px but never exceeds the
        // screen width minus 40; below 1080 px scale stays 1.
        float width = Mathf.Min(Screen.width - 40f, 560f * scale);
        float pad = 12f * scale;
        float inner = width - 2f * pad;
        title.fontSize = Mathf.RoundToInt(18f * scale);
        line.fontSize = Mathf.RoundToInt(14f * scale);
        float rowH = 30f * scale;
        float gap = 8f * scale;
        button.fontSize = Mathf.RoundToInt(14f * scale);
        // The height adds the top and bottom padding, the title plus 4 scaled px, and the toggle
        // row with its gap; the loop then adds each bullet, and the credit follows. Drawing below
        // must advance y by the same amounts, or text spills out of the box.
        float height = 2f * pad + title.CalcHeight(new GUIContent(heading), inner) + 4f * scale + rowH + gap;
        float[] heights = new float[lines.Count];
        for (int i = 0; i < lines.Count; i++)
        {
            // Each bullet is measured with the same "• " prefix it is drawn with, so wrapping and
            // height agree.
            heights[i] = line.CalcHeight(new GUIContent("• " + lines[i]), inner) + 2f * scale;
            height += heights[i];
        }

        float creditH = credit.Length > 0 ? line.CalcHeight(new GUIContent(credit), inner) + 2f * scale : 0f;
        height += creditH;
        // The box is anchored to the top right with a 16 scaled px margin on both sides.
        Rect rect = new Rect(Screen.width - width - 16f * scale, 16f * scale, width, height);
        GUI.Box(rect, GUIContent.none, box);
        float y = rect.y + pad;
        float titleH = title.CalcHeight(new GUIContent(heading), inner) + 4f * scale;
        GUI.Label(new Rect(rect.x + pad, y, inner, titleH), heading, title);
        y += titleH;
        // The two buttons split the inner width evenly, with one gap between them.
        float half = (inner - gap) / 2f;
        // Each toggle shows the stored choice, and Toggle returns a different value only when that
        // toggle is clicked. Clicking the button that is already selected changes nothing, so
        // exactly one area stays chosen.
        bool planet = GUI.Toggle(new Rect(rect.x + pad, y, half, rowH), !system, Localizer.Translate("Starting planet", "起始星球"), button);
        // This switches to the system only when the system button is clicked while the planet was
        // selected.
        if (GUI.Toggle(new Rect(rect.x + pad + half + gap, y, half, rowH), system, Localizer.Translate("Whole starting system", "整个起始星系"), button) && !system)
        {
            Plugin.Area.Value = ProtectArea.StartingSystem;
        }
        else if (planet && system)
        {
            // planet && system is true only when the planet button was clicked while the system was
            // selected.
            Plugin.Area.Value = ProtectArea.StartingPlanet;
        }

        // This advances past the toggle row and its gap, matching rowH + gap in the height sum.
        y += rowH + gap;
        for (int i = 0; i < lines.Count; i++)
        {
            GUI.Label(new Rect(rect.x + pad, y, inner, heights[i]), "• " + lines[i], line);
            y += heights[i];
        }

        if (creditH > 0f)
        {
            GUI.Label(new Rect(rect.x + pad, y, inner, creditH), credit, line);
        }
    }

    private static void Ensure()
    {
        // Unity compares a destroyed texture equal to null, so losing the texture rebuilds every
        // style along with it.
        if (box != null && fill != null)
        {
            return;
        }

        // The one-pixel dark, mostly opaque texture is stretched as the box background;
        // HideAndDontSave keeps it out of the scene and off unload.
        fill = new Texture2D(1, 1) { hideFlags = HideFlags.HideAndDontSave };
        fill.SetPixel(0, 0, new Color(0.04f, 0.07f, 0.1f, 0.9f));
        fill.Apply();
        box = new GUIStyle(GUI.skin.box);
        box.normal.background = fill;
        title = new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold, wordWrap = true, alignment = TextAnchor.UpperLeft };
        title.normal.textColor = new Color(0.38f, 0.84f, 1f, 1f);
        line = new GUIStyle(GUI.skin.label) { wordWrap = true, alignment = TextAnchor.UpperLeft };
        line.normal.textColor = new Color(0.86f, 0.92f, 0.96f, 1f);
        button = new GUIStyle(GUI.skin.button) { wordWrap = true };
        // The selected button's text takes the title colour, so the current choice stands out.
        button.onNormal.textColor = button.onHover.textColor = new Color(0.38f, 0.84f, 1f, 1f);
    }
}
