using System.Globalization;
using UnityEngine;

public static class Color_Table
{
    /// <summary>
    /// "#rrggbb" or "#rrggbbaa" to a Color; white when the text is not such a colour.
    /// </summary>
    public static Color GetColor(string hex)
    {
        if (string.IsNullOrEmpty(hex))
            return Color.white;
        hex = hex.Trim().TrimStart('#');
        uint v;
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
            return Color.white;
        if (hex.Length == 6)
            v = (v << 8) | 0xFF;
        return new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
    }
}
