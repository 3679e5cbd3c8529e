/*
 * Numbers days with 366 slots per year from 1990, so 1 January 1990 is 1; earlier dates floor at
 * -1.
 */
using System;
using UnityEngine;

public static class DateUtils {
    public const int IndexingStartYear = 1990;
    public const int MaxDaysPerYear = 366;


    public static int GetDayIndex(DateTime dateTime) {
        return Math.Max((dateTime.Year - IndexingStartYear) * MaxDaysPerYear + dateTime.DayOfYear, -1);
    }
}
