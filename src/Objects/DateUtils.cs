/*
 * Date helpers that rebuild DateTime values from chosen parts, where an optional kind overrides
 * the source's Kind, plus week-start and month-difference arithmetic and a virtual UTC clock that
 * subclasses can override.
 */
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using System;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class DateUtils : IDateUtils
    {
        public DateTime DropSeconds(DateTime dateTime, DateTimeKind? kind = null)
        {
            // Only year through minute are copied, so milliseconds are dropped as well as seconds.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day
                , dateTime.Hour, dateTime.Minute, 0, kind ?? dateTime.Kind);
        }

        public virtual DateTime GetCombined(DateTime date, DateTime time, DateTimeKind? kind = null)
        {
            // Takes the calendar day from date and the hour, minute and second from time;
            // milliseconds from both are lost.
            return new DateTime(
                date.Year, date.Month, date.Day,
                time.Hour, time.Minute, time.Second,
                kind ?? date.Kind);
        }

        public virtual DateTime GetFirstDayOfMonth(DateTime dateTime, DateTimeKind? kind = null)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1
                , dateTime.Hour, dateTime.Minute, dateTime.Second
                , kind ?? dateTime.Kind);
        }

        public virtual DateTime GetFirstDayOfWeek(DateTime dateTime)
        {
            var firstDayOfWeek = dateTime;

            // Steps back one day at a time and keeps the time of day, so a Wednesday becomes the
            // Sunday three days earlier and a Sunday is returned unchanged.
            while (firstDayOfWeek.DayOfWeek != DayOfWeek.Sunday)
            {
                firstDayOfWeek = firstDayOfWeek.AddDays(-1);
            }

            return firstDayOfWeek;
        }

        public virtual int GetMonthDiff(DateTime date1, DateTime date2)
        {
            var greaterDate = date1 > date2 ? date1 : date2;
            var lesserDate = date1 > date2 ? date2 : date1;
            // Counts calendar month boundaries and ignores days, so Jan 31 to Feb 1 gives 1 and
            // Nov 2019 to Feb 2020 gives 12+2-11=3; the result is never negative because the later
            // date comes first.
            return ((greaterDate.Year - lesserDate.Year) * 12) + greaterDate.Month - lesserDate.Month;
        }

        public virtual DateTime GetUtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
