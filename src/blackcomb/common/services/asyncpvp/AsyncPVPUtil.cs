/*
 * Maps times onto async PVP periods and holds no state. CalculatePeriodFromTime counts whole weeks
 * since AsyncPVPEpoch, which is period 0 in UTC. GetNextPeriodStartingDate finds midnight of the
 * next Sunday after a date. Neither method calls the other.
 */
using System;

using online.common;
using online.common.services;
using online.common.services.itemtx;
using blackcomb.common.services.players;
using blackcomb.common.services.match;
using blackcomb.common.services.challenges;
using common.x.systemex;

namespace blackcomb.common.services.asyncpvp
{
    public class AsyncPVPUtil
    {
        public static readonly DateTime AsyncPVPEpoch = new DateTime (2016, 7, 3, 0, 0, 0, DateTimeKind.Utc);

        static int CalculateFirstDayOfYear (int yearToTest)
        {
            DateTime firstDayOfYear = new DateTime (yearToTest, 1, 1);
            for (int i = 0; i < 7; i++)
            {
                firstDayOfYear = firstDayOfYear.AddDays (1);
                if (firstDayOfYear.DayOfWeek == DayOfWeek.Monday)
                {
                    return firstDayOfYear.DayOfYear;
                }
            }

            return 0;
        }

        public static int CalculatePeriodFromTime (DateTime timeToPeriod)
        {
            double totalDays = (timeToPeriod.AsUtc () - AsyncPVPEpoch).TotalDays;
            // The cast applies to totalDays before the division, so the fraction is dropped first
            // and integer division by 7 then gives the week. For example, 20.5 days becomes 20,
            // and 20 / 7 is period 2.
            int calculatedPeriod = (int)totalDays / 7;

            return calculatedPeriod;
        }

        public static DateTime GetNextPeriodStartingDate (DateTime timeToPeriod)
        {
            // Days to the next Sunday: Monday is 6 and Saturday 1, and Sunday maps to 7, so the
            // result is always strictly later than the input day.
            int daysAway = 0;
            switch(timeToPeriod.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    daysAway = 6;
                    break;
                case DayOfWeek.Tuesday:
                    daysAway = 5;
                    break;
                case DayOfWeek.Wednesday:
                    daysAway = 4;
                    break;
                case DayOfWeek.Thursday:
                    daysAway = 3;
                    break;
                case DayOfWeek.Friday:
                    daysAway = 2;
                    break;
                case DayOfWeek.Saturday:
                    daysAway = 1;
                    break;
                case DayOfWeek.Sunday:
                    daysAway = 7;
                    break;
                default:
                    break;
            }

            // Rebuilds the date at midnight and drops the time of day; this constructor gives
            // DateTimeKind.Unspecified whatever the input's kind. For example, a Wednesday
            // afternoon plus 4 days becomes the next Sunday at 00:00.
            var nextPeriodStartingDate = new DateTime (timeToPeriod.Year, timeToPeriod.Month, timeToPeriod.Day);
            nextPeriodStartingDate = nextPeriodStartingDate.AddDays (daysAway);

            return nextPeriodStartingDate;
        }
    }
}
