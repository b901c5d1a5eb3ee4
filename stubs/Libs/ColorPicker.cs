// Stand-in for the ColorPicker asset: no picker is drawn; it only holds the colours.
using System;
using UnityEngine;

public static class ColorPicker
{
    public static Color originalColor;
    public static Color modifiedColor;

    public static bool Create(Color original, string message, Action<Color> onColorChanged, Action<Color> onColorSelected, bool useAlpha = false)
    {
        originalColor = original;
        modifiedColor = original;
        return true;
    }

    public static void Done()
    {
    }
}
