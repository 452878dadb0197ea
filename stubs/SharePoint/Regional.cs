// Stand-in for SharePoint Server's regional settings and calendar utilities: a web's regional
// settings (its language, this machine's time zone, the Gregorian calendar, a work day ending at
// 17:00), Julian day conversion (Gregorian only), and the date and time a calendar link selects
// (the CalendarDate and CalendarTime query parameters, of the request or of its Source URL).
using System;
using System.Globalization;
using System.Web;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint
{
    public enum SPCalendarType { None, Gregorian }

    public partial class SPWeb
    {
        SPRegionalSettings regionalSettings;

        public SPRegionalSettings RegionalSettings
        {
            get { return regionalSettings ?? (regionalSettings = new SPRegionalSettings(this)); }
        }
    }

    public partial class SPRegionalSettings
    {
        readonly SPWeb web;

        internal SPRegionalSettings(SPWeb web)
        {
            this.web = web;
            TimeZone = new SPTimeZone(TimeZoneInfo.Local);
            CalendarType = (short)SPCalendarType.Gregorian;
            WorkDayEndHour = 17 * 60;
        }

        /// <summary>The web's language.</summary>
        public uint LocaleId { get { return web.Language; } }
        public SPTimeZone TimeZone { get; set; }
        public short CalendarType { get; set; }
        /// <summary>The first day of the week of the web's language (0 Sunday).</summary>
        public uint FirstDayOfWeek { get { return (uint)new CultureInfo((int)web.Language).DateTimeFormat.FirstDayOfWeek; } }
        public short AdjustHijriDays { get; set; }
        /// <summary>Minutes after midnight.</summary>
        public short WorkDayEndHour { get; set; }
    }

    public partial class SPTimeZone
    {
        readonly TimeZoneInfo zone;

        internal SPTimeZone(TimeZoneInfo zone) { this.zone = zone; }

        public DateTime UTCToLocalTime(DateTime date) { return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(date, DateTimeKind.Unspecified), zone); }

        public DateTime LocalTimeToUTC(DateTime date) { return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(date, DateTimeKind.Unspecified), zone); }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public struct SimpleDate
    {
        public SimpleDate(int year, int month, int day)
        {
            Year = year;
            Month = month;
            Day = day;
        }

        public int Year;
        public int Month;
        public int Day;
    }

    /// <summary>Julian day numbers of calendar dates; the stand-in knows the Gregorian calendar only.</summary>
    public static class SPIntlCal
    {
        public static int LocalToJulianDay(SPCalendarType calendarType, ref SimpleDate date, int adjustHijriDays)
        {
            Gregorian(calendarType);
            int a = (14 - date.Month) / 12, y = date.Year + 4800 - a, m = date.Month + 12 * a - 3;
            return date.Day + (153 * m + 2) / 5 + 365 * y + y / 4 - y / 100 + y / 400 - 32045;
        }

        public static void JulianDayToLocal(SPCalendarType calendarType, int julianDay, ref SimpleDate date)
        {
            Gregorian(calendarType);
            int a = julianDay + 32044, b = (4 * a + 3) / 146097, c = a - 146097 * b / 4;
            int d = (4 * c + 3) / 1461, e = c - 1461 * d / 4, m = (5 * e + 2) / 153;
            date = new SimpleDate(100 * b + d - 4800 + m / 10, m + 3 - 12 * (m / 10), e - (153 * m + 2) / 5 + 1);
        }

        static void Gregorian(SPCalendarType calendarType)
        {
            if (calendarType != SPCalendarType.Gregorian)
                throw new ArgumentException("Calendar not supported: " + calendarType);
        }
    }

    /// <summary>A calendar's options: the selected date is read in the locale's culture.</summary>
    public partial class DateOptions
    {
        public DateOptions(string localeId, SPCalendarType calendarType, string timeZone, string firstDayOfWeek, string adjustHijriDays, string timeZoneSpan, string selectedDate)
        {
            DateTime date = string.IsNullOrEmpty(selectedDate) ? DateTime.Today : DateTime.Parse(selectedDate, new CultureInfo(int.Parse(localeId, CultureInfo.InvariantCulture)));
            SelectedDate = new SimpleDate(date.Year, date.Month, date.Day);
        }

        public SimpleDate SelectedDate { get; private set; }
    }

    public static partial class SPUtility
    {
        /// <summary>The request's CalendarDate, else (when fromSource) that of its Source URL; or null.</summary>
        public static string GetSelectedDateFromSource(HttpRequest request, SPWeb web, bool fromSource)
        {
            return Selected(request, "CalendarDate", fromSource);
        }

        /// <summary>The request's CalendarTime ("HH:mm"), else (when fromSource) that of its Source URL; or null.</summary>
        public static string GetSelectedTimeFromSource(HttpRequest request, bool fromSource)
        {
            return Selected(request, "CalendarTime", fromSource);
        }

        static string Selected(HttpRequest request, string name, bool fromSource)
        {
            string value = request.QueryString[name];
            string source = request.QueryString["Source"];
            if (string.IsNullOrEmpty(value) && fromSource && !string.IsNullOrEmpty(source))
                value = HttpUtility.ParseQueryString(new Uri(request.Url, source).Query)[name];
            return value;
        }
    }
}
