using UnityEngine;

/// <summary>
/// The colours of the daily word's letters in the HUD, as rich-text colour codes.
/// </summary>
public class ColorSelector : MonoBehaviour
{
    public Color WordGameCollectedCharColor;
    public Color WordGameNoneCollectedCharColor;

    /// <summary>
    /// "RRGGBB" in upper-case hex, e.g. red gives "FF0000".
    /// </summary>
    public string ColorInHex(Color color)
    {
        return ToHex(color.r) + ToHex(color.g) + ToHex(color.b);
    }

    private static string ToHex(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255).ToString("X2");
    }
}
