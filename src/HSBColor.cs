using UnityEngine;

/// <summary>
/// A colour as hue, saturation, brightness and alpha, each from 0 to 1. Hue 0 and 1 are both red.
/// </summary>
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public static Color ToColor(HSBColor hsb)
    {
        float hue = (hsb.h % 1 + 1) % 1 * 6;
        // Each channel falls from the brightness by the saturated share where the hue is away from
        // that channel's sector: n 5 for red, 3 for green, 1 for blue.
        System.Func<float, float> channel = n =>
        {
            float k = (n + hue) % 6;
            return hsb.b - hsb.b * hsb.s * Mathf.Clamp(System.Math.Min(k, 4 - k), 0, 1);
        };
        return new Color(channel(5), channel(3), channel(1), hsb.a);
    }
}
