/*
 * Draws a translated notice panel in the top-right corner while the game's galaxy-select screen is
 * active, and Plugin.OnGUI calls it on every GUI pass. Draw builds its styles and one-pixel
 * background through Ensure on first use. It then measures every wrapped line at the current width
 * before drawing anything, so the box is sized to fit the text. The time-limited line and its hour
 * count come from the ProtectMinutes setting, and all text goes through Localizer.
 */
using UnityEngine;

// Small in-game notice on the title / start-game screen (galaxy-select).
// Pure IMGUI, no assets - a tinted panel in the top-right corner.

namespace FoglessFoothold
{
    internal static class Banner
    {
        private static GUIStyle box, title, line;
        private static Texture2D fill;

        public static void Draw()
        {
            UIRoot ui = UIRoot.instance;
            // Any missing or inactive piece means the start screen isn't showing, so nothing is
            // drawn and no styles are built.
            if (ui == null || ui.galaxySelect == null || !ui.galaxySelect.active)
                return;
            Ensure();

            // Scale follows screen height but never drops below 1. At 1440 pixels high it is about
            // 1.33, which gives a panel up to about 747 pixels wide, capped 40 pixels short of the
            // screen width.
            float scale = Mathf.Max(1f, Screen.height / 1080f);
            float width = Mathf.Min(Screen.width - 40f, 560f * scale);
            float pad = 12f * scale;
            float inner = width - pad * 2f;
            // Font sizes are set on the shared styles on every pass, so they follow resolution
            // changes without rebuilding the styles.
            title.fontSize = Mathf.RoundToInt(18f * scale);
            line.fontSize = Mathf.RoundToInt(14f * scale);

            // The default 120 minutes gives 2 hours, shown as "2", and 90 minutes gives "1.5". At
            // 0 the timed-landing line is left out.
            float hours = Plugin.ProtectMinutes.Value / 60f;
            string heading = Localizer.Translate("Fogless Foothold is on", "Fogless Foothold 已启用");
            var lines = new System.Collections.Generic.List<string>
            {
                Localizer.Translate("No Dark Fog bases on your starting planet when the game starts.",
                    "开局时，起始星球上不会有黑雾基地。")
            };
            if (hours > 0f)
                lines.Add(Localizer.Translate($"For the first {hours:0.#} hours of game time, Dark Fog relays won't land on your starting planet unless a Holo Beacon summons them.",
                              $"游戏时间的前 {hours:0.#} 小时内，黑雾中继站不会降落在起始星球上，除非被全息信标召唤。"));
            lines.Add(Localizer.Translate("Other planets and space attacks are unchanged.", "其他星球和太空袭击不受影响。"));
            lines.Add(Localizer.Translate("To play without it, disable Fogless Foothold in your mod manager.", "如需原版体验，请在模组管理器中禁用 Fogless Foothold。"));
            string note = Localizer.Note;

            // All heights are measured first so the box can be drawn behind the labels; the
            // per-line heights are kept and reused to place each label.
            float[] heights = new float[lines.Count];
            float height = pad * 2f + title.CalcHeight(new GUIContent(heading), inner) + 4f * scale;
            for (int i = 0; i < lines.Count; i++)
                height += heights[i] = line.CalcHeight(new GUIContent("• " + lines[i]), inner) + 2f * scale;
            // The note is empty in English, so no extra row is reserved then.
            float noteHeight = note.Length > 0 ? line.CalcHeight(new GUIContent(note), inner) + 2f * scale : 0f;
            height += noteHeight;

            Rect r = new Rect(Screen.width - width - 16f * scale, 16f * scale, width, height);
            GUI.Box(r, GUIContent.none, box);

            float y = r.y + pad;
            float headingH = title.CalcHeight(new GUIContent(heading), inner) + 4f * scale;
            GUI.Label(new Rect(r.x + pad, y, inner, headingH), heading, title);
            y += headingH;
            for (int i = 0; i < lines.Count; i++)
            {
                GUI.Label(new Rect(r.x + pad, y, inner, heights[i]), "• " + lines[i], line);
                y += heights[i];
            }
            if (noteHeight > 0f)
                GUI.Label(new Rect(r.x + pad, y, inner, noteHeight), note, line);
        }

        private static void Ensure()
        {
            // The styles and texture are built once and reused; they are rebuilt only if the box
            // style or the texture is null.
            if (box != null && fill != null) return;
            // HideAndDontSave keeps the texture from being unloaded by
            // Resources.UnloadUnusedAssets().
            fill = new Texture2D(1, 1) { hideFlags = HideFlags.HideAndDontSave };
            fill.SetPixel(0, 0, new Color(0.04f, 0.07f, 0.10f, 0.9f));
            fill.Apply();

            // The box style's background is the 1x1 texture, stretched over the whole panel.
            box = new GUIStyle(GUI.skin.box) { normal = { background = fill } };
            title = new GUIStyle(GUI.skin.label) { fontStyle = FontStyle.Bold, wordWrap = true, alignment = TextAnchor.UpperLeft };
            title.normal.textColor = new Color(0.38f, 0.84f, 1f, 1f);
            line = new GUIStyle(GUI.skin.label) { wordWrap = true, alignment = TextAnchor.UpperLeft };
            line.normal.textColor = new Color(0.86f, 0.92f, 0.96f, 1f);
        }
    }
}
