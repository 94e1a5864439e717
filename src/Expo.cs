using System;

/// <summary>
/// Exponential easing: t time, b start, c change, d duration.
/// </summary>
public static class Expo
{
    public static double EaseIn(double t, double b, double c, double d)
    {
        return t == 0 ? b : c * Math.Pow(2, 10 * (t / d - 1)) + b;
    }
}
