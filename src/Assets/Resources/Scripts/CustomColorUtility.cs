/*
 * Parses a hex colour with or without a leading '#', e.g. "8535DAFF" becomes "#8535DAFF"; the
 * parse success flag isn't checked.
 */
using UnityEngine;

public static class CustomColorUtility {
    public static Color Parse(string hexa) {
        if (!hexa.StartsWith("#")) hexa = "#" + hexa;
        Color color;
        color = new Color();
        ColorUtility.TryParseHtmlString(hexa, out color);
        return color;
    }
}
