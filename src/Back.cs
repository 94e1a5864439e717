/// <summary>
/// "Back" easing (overshoots, then settles): t time, b start, c change, d duration.
/// </summary>
public static class Back
{
    private const double Overshoot = 1.70158;

    public static double EaseOut(double t, double b, double c, double d)
    {
        t = t / d - 1;
        return c * (t * t * ((Overshoot + 1) * t + Overshoot) + 1) + b;
    }
}
