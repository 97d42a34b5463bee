/*
 * Date helpers that combine a date with a time, drop seconds, find the first day of a week or
 * month, count months between dates and read UTC now. The optional kind arguments default to null.
 */
using System;

namespace Zalrivel.Sitefinity.Utils.Objects.Interfaces
{
    public interface IDateUtils
    {
        DateTime GetCombined(DateTime date, DateTime time, DateTimeKind? kind = null);
        DateTime DropSeconds(DateTime dateTime, DateTimeKind? kind = null);
        DateTime GetFirstDayOfWeek(DateTime dateTime);
        DateTime GetFirstDayOfMonth(DateTime dateTime, DateTimeKind? kind = null);
        int GetMonthDiff(DateTime date1, DateTime date2);
        DateTime GetUtcNow();
    }
}
