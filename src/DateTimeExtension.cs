using System;

public static class DateTimeExtension
{
    /// <summary>
    /// The same day if it falls on that day of the week, else the last such day before it.
    /// </summary>
    public static DateTime Previous(this DateTime date, DayOfWeek day)
    {
        return date.AddDays(-(((int)date.DayOfWeek - (int)day + 7) % 7));
    }

    /// <summary>
    /// The first such day strictly after it.
    /// </summary>
    public static DateTime Next(this DateTime date, DayOfWeek day)
    {
        return date.AddDays(((int)day - (int)date.DayOfWeek + 6) % 7 + 1);
    }
}
