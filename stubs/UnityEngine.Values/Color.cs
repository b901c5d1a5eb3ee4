// Stand-in for UnityEngine.Color, Color32 and ColorUtility (Unity is not here): colour values and the parsing of
// HTML colour strings ("#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }

        public override string ToString() { return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})"; }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255); }

        public override string ToString() { return $"RGBA({r}, {g}, {b}, {a})"; }
    }

    public static class ColorUtility
    {
        static readonly Dictionary<string, Color32> names = new Dictionary<string, Color32>(StringComparer.OrdinalIgnoreCase)
        {
            { "black", new Color32(0, 0, 0, 255) }, { "white", new Color32(255, 255, 255, 255) },
            { "red", new Color32(255, 0, 0, 255) }, { "green", new Color32(0, 128, 0, 255) },
            { "blue", new Color32(0, 0, 255, 255) }, { "yellow", new Color32(255, 255, 0, 255) },
            { "cyan", new Color32(0, 255, 255, 255) }, { "aqua", new Color32(0, 255, 255, 255) },
            { "magenta", new Color32(255, 0, 255, 255) }, { "fuchsia", new Color32(255, 0, 255, 255) },
            { "grey", new Color32(128, 128, 128, 255) }, { "gray", new Color32(128, 128, 128, 255) },
            { "silver", new Color32(192, 192, 192, 255) }, { "orange", new Color32(255, 165, 0, 255) },
            { "brown", new Color32(165, 42, 42, 255) }, { "maroon", new Color32(128, 0, 0, 255) },
            { "olive", new Color32(128, 128, 0, 255) }, { "navy", new Color32(0, 0, 128, 255) },
            { "teal", new Color32(0, 128, 128, 255) }, { "purple", new Color32(128, 0, 128, 255) },
            { "lime", new Color32(0, 255, 0, 255) }, { "darkblue", new Color32(0, 0, 160, 255) },
            { "lightblue", new Color32(173, 216, 230, 255) },
        };

        // On failure color is (0, 0, 0, 0) and the result false.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default(Color);
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            if (htmlString[0] != '#')
            {
                Color32 named;
                if (!names.TryGetValue(htmlString, out named))
                {
                    return false;
                }
                color = named;
                return true;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                // One digit per channel: "f" stands for "ff".
                string wide = "";
                foreach (char c in hex)
                {
                    wide += new string(c, 2);
                }
                hex = wide;
            }
            uint value;
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            if (hex.Length == 6)
            {
                value = value << 8 | 0xff;
            }
            color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }
    }
}
