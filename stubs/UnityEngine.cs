/*
 * Stand-in for UnityEngine's IMGUI, a renderer that is not rebuilt: nothing is drawn. Instead GUI
 * records each label's rect and text and each toggle's state in GUI.Drawn, and GUI.Click names the
 * toggle whose next Toggle call returns the flipped value, as a click would. CalcHeight estimates
 * wrapped text from its length and font size.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        // Calls a method of this object by name, as Unity calls Awake and OnGUI.
        public void SendMessage(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static readonly List<string> Drawn = new List<string>();
        public static string Click;

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style) => Drawn.Add($"label {position} {text}");

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
        {
            Drawn.Add($"toggle {position} [{(value ? "x" : " ")}] {text}");
            if (text != Click)
            {
                return value;
            }

            Click = null;
            return !value;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, GUIStyle style) => GUI.Drawn.Add("label " + text);
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public bool wordWrap;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState(), onNormal = new GUIStyleState(), onHover = new GUIStyleState();

        public GUIStyle()
        {
        }

        /// <summary>
        /// Only font size, style, wrap, alignment and the normal state are copied, so onNormal and
        /// onHover start blank. Unity's copy constructor copies the whole style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            wordWrap = other.wordWrap;
            alignment = other.alignment;
            normal.textColor = other.normal.textColor;
            normal.background = other.normal.background;
        }

        // Half the font size a character, 1.25 times it a line; size 0 is the default of 13.
        public float CalcHeight(GUIContent content, float width)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            float lines = wordWrap ? Mathf.Max(1f, (float)Math.Ceiling(content.text.Length * size * 0.5f / width)) : 1f;
            return lines * size * 1.25f;
        }
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");
        public string text;

        public GUIContent(string text) => this.text = text;
    }

    public class Texture2D
    {
        public HideFlags hideFlags;

        /// <summary>
        /// This texture holds no pixels, and SetPixel and Apply do nothing, while Unity stores the
        /// colors and uploads them.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString() => $"({x:0}, {y:0}, {width:0}x{height:0})";
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed, while Unity reports the size of the current window.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);

        public static int Max(int a, int b) => Math.Max(a, b);

        public static float Min(float a, float b) => Math.Min(a, b);

        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public enum HideFlags
    {
        HideAndDontSave = 61,
    }

    public enum FontStyle
    {
        Bold,
        Italic,
    }

    public enum TextAnchor
    {
        UpperLeft,
    }
}
