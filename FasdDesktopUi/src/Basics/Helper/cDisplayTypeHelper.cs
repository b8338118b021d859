/*
 * Converts one raw health value into display text chosen by a display-type code, with a single
 * public entry point that dispatches to private formatters. Each formatter first converts the raw
 * object through the shared raw-data helpers (GetInteger, GetDouble, GetString, GetDateTime), then
 * scales it and picks a unit by magnitude. Every formatter catches its own exceptions, logs them
 * and returns a fallback ("", or "0" for integers and durations), so callers always get a string.
 * The date-offset formatter goes back through the entry point with a computed DateTime, which then
 * takes the plain date path.
 */
using LORDALIX.FASD.Base;
using LORDALIX.Logging;
using LORDALIX.MultiLanguage;
using System;

namespace FasdDesktopUi.Basics.Helper {
	public class cDisplayTypeHelper {
		/// <summary>
		/// HideNull empties the result whatever the value is, and a null value gives "" before any
		/// conversion. Display types without a case here fall through to plain ToString.
		/// referencDays is used only by the Days case, and any exception leaves RetVal empty.
		/// </summary>
		public static string GetDisplayValue(object UnderlyingValue, enumHealthCardDisplayTypes DisplayType, bool HideNull = false, int referencDays=0) {
			string RetVal = string.Empty;

			try {
				if (HideNull || UnderlyingValue == null) { return ""; }

				switch (DisplayType) {
					case enumHealthCardDisplayTypes.Integer: RetVal = GetDisplayInteger(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Percent0: RetVal = GetDisplayPercent(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Percent2: RetVal = GetDisplayPercent100(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Percent3: RetVal = GetDisplayPercent1000(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Time: RetVal = GetDisplayTime(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Date: RetVal = GetDisplayDate(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.DateMinusDays: RetVal = GetDisplayDate_Calc(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.DateTime: RetVal = GetDisplayDateTime(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Millisec: RetVal = GetDisplayDuration_Milli(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Microsec: RetVal = GetDisplayDuration_Micro(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.NetworkBandwidth: RetVal = GetDisplayBits_PerSecond(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Bytes: RetVal = GetDisplayBytes(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.Days: RetVal = GetDisplayDuration_Day_Since_Now(UnderlyingValue,referencDays); break;
					case enumHealthCardDisplayTypes.Hertz: RetVal = GetDisplayHertz(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.MegaHertz: RetVal = GetDisplayMegaHertz(UnderlyingValue); break;
					case enumHealthCardDisplayTypes.None:
					default:
						RetVal = GetDisplayString(UnderlyingValue); break;
				}
			}
			catch (Exception E) { cLogManager.LogException(E); }


			return RetVal;
		}

		private static string GetDisplayString(object UnderlyingValue) {
			try {
				return UnderlyingValue.ToString();
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayInteger(object UnderlyingValue) {
			try {
				// A value the helper cannot read as an integer is shown as "0" rather than empty.
				var convertedVal = cF4SDHealthCardRawData.GetInteger(UnderlyingValue) ?? 0;
				return convertedVal.ToString();
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "0";
		}

		private static string GetDisplayPercent(object UnderlyingValue) {
			try {
				// The raw value is a fraction, so 0.053 becomes 5.3 and prints "5.3 %", while 0.5
				// becomes 50 and prints "50 %". Values of 10 or more, and exact zero, lose the
				// decimal place.
				double? RawValWhole = (cF4SDHealthCardRawData.GetDouble(UnderlyingValue) ?? 0) * 100;
				if (Math.Abs(RawValWhole.Value) < 10 && RawValWhole != 0) { return RawValWhole.Value.ToString("0.0") + " %"; }
				else { return RawValWhole.Value.ToString("0") + " %"; }
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayPercent100(object UnderlyingValue) {
			try {
				// The value is already in percent and is not scaled, so 7.25 prints "7.3 %" (with
				// the culture's decimal separator) and 42 prints "42 %".
				double? RawValWhole = cF4SDHealthCardRawData.GetDouble(UnderlyingValue) ?? 0;
				if (Math.Abs(RawValWhole.Value) < 10 && RawValWhole != 0) { return RawValWhole.Value.ToString("0.0") + " %"; }
				else { return RawValWhole.Value.ToString("0") + " %"; }
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayPercent1000(object UnderlyingValue) {
			try {
				// The value is in tenths of a percent, so 57 becomes 5.7 ("5.7 %") and 340 becomes
				// 34 ("34 %").
				double? RawValWhole = (cF4SDHealthCardRawData.GetDouble(UnderlyingValue) ?? 0) / 10;
				if (Math.Abs(RawValWhole.Value) < 10 && RawValWhole != 0) { return RawValWhole.Value.ToString("0.0") + " %"; }
				else { return RawValWhole.Value.ToString("0") + " %"; }
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayTime(object UnderlyingValue) {
			try {
				// A DateTime is used as it is. Anything else must give a non-empty string before
				// GetDateTime is tried, and a failed conversion yields "".
				cLogManager.LogEntry($"Debug - DateTime convert value: {UnderlyingValue}");

				DateTime? ConvertedVal;
				if (UnderlyingValue is DateTime) {
					ConvertedVal = (DateTime)UnderlyingValue;
				}
				else {
					string strVal = cF4SDHealthCardRawData.GetString(UnderlyingValue);
					cLogManager.LogEntry($"Debug - DateTime convert value string: {strVal}");
					if (string.IsNullOrEmpty(strVal)) {
						return "";
					}
					ConvertedVal = cF4SDHealthCardRawData.GetDateTime(UnderlyingValue);
				}

				if (ConvertedVal == null) { return ""; }

				DateTime DateTimerRawVal = (DateTime)ConvertedVal;
				// ToLocalTime treats a value of Unspecified kind as UTC and leaves a Local one
				// unchanged, so the shown time is in the machine's time zone. The suffix comes
				// from the language resources.
				DateTimerRawVal = DateTimerRawVal.ToLocalTime();
				return DateTimerRawVal.ToShortTimeString() + cMultiLanguageSupport.GetItem("Global.Time.Suffix");
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayDate(object UnderlyingValue) {
			try {
				cLogManager.LogEntry($"Debug - DateTime convert value: {UnderlyingValue}");
				DateTime? ConvertedVal;
				if (UnderlyingValue is DateTime) {
					ConvertedVal = (DateTime)UnderlyingValue;
				}
				else {
					string strVal = cF4SDHealthCardRawData.GetString(UnderlyingValue);
					cLogManager.LogEntry($"Debug - DateTime convert value string: {strVal}");
					if (string.IsNullOrEmpty(strVal)) {
						return "";
					}
					ConvertedVal = cF4SDHealthCardRawData.GetDateTime(UnderlyingValue);
				}

				
				if (ConvertedVal == null) { return ""; }

				DateTime DateTimerRawVal = (DateTime)ConvertedVal;
				// As in the time formatter, the value is shifted to local time before the
				// culture's short date pattern is applied.
				DateTimerRawVal = DateTimerRawVal.ToLocalTime();
				return DateTimerRawVal.ToShortDateString();
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayDate_Calc(object UnderlyingValue) {
			try {
				// The integer is a count of days back from now. For example, 3 shows the local
				// date three days ago, and an unreadable value shows today's date. The result goes
				// back through GetDisplayValue with the Date type, and since DateTime.Now is
				// Local, the ToLocalTime there does not move it.
				Int32? DaysRawVal = cF4SDHealthCardRawData.GetInteger(UnderlyingValue);
				if (DaysRawVal == null) { return GetDisplayValue(DateTime.Now, enumHealthCardDisplayTypes.Date); }
				return GetDisplayValue(DateTime.Now.AddDays(-DaysRawVal.Value), enumHealthCardDisplayTypes.Date);
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayDateTime(object UnderlyingValue) {
			try {
				cLogManager.LogEntry($"Debug - DateTime convert value: {UnderlyingValue}");
				DateTime? ConvertedVal;
				if (UnderlyingValue is DateTime) {
					ConvertedVal = (DateTime)UnderlyingValue;
				}
				else {
					string strVal = cF4SDHealthCardRawData.GetString(UnderlyingValue);
					cLogManager.LogEntry($"Debug - DateTime convert value string: {strVal}");
					if (string.IsNullOrEmpty(strVal)) {
						return "";
					}
					ConvertedVal = cF4SDHealthCardRawData.GetDateTime(UnderlyingValue);
				}

				
				if (ConvertedVal == null) { return ""; }

				DateTime DateTimerRawVal = (DateTime)ConvertedVal;
				DateTimerRawVal = DateTimerRawVal.ToLocalTime();
				// The output is the culture's short date and short time joined by a space, after
				// conversion to local time.
				return DateTimerRawVal.ToShortDateString() + " " + DateTimerRawVal.ToShortTimeString();
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayDuration_Milli(object UnderlyingValue) {
			try {
				// Only values whose text parses as a long take this branch. For 3,000,000,000 ms
				// this gives 34 whole days and 833 % 24 = 17 hours, so "34d 17h". Text such as
				// "1.5" or a DateTime fails the parse and goes on to the integer path.
				if (long.TryParse(UnderlyingValue.ToString(), out long MilliSec)) {
					if (MilliSec > int.MaxValue) // 24,86 days = int.MaxValue / 24 / 60 / 60 / 1000
										return (MilliSec/1000/24/60/60) + "d " + (MilliSec/1000/60/60 % 24 ) + "h";
				}
				int? RawVal = cF4SDHealthCardRawData.GetInteger(UnderlyingValue) ?? 0;
				// The sign stays on the leading number, while the thresholds and remainders use
				// the absolute value.
				int RawInt = Math.Abs(RawVal.Value);
				if (RawInt < 1000) { return RawVal.ToString() + " ms"; }
				// 1500 ms prints "1.5 s". Below that, the raw milliseconds print as they are, for
				// example "850 ms".
				if (RawInt < 60000) { return ((double)RawVal.Value / 1000).ToString("0.0") + " s"; }
				// The TimeSpan custom format prints minutes without padding and seconds as two
				// digits, so 90000 ms prints "1:30 min".
				if (RawInt < (1000 * 60 * 60)) { return TimeSpan.FromMilliseconds(RawVal.Value).ToString(@"%m\:ss") + " min"; }
				// 5,400,000 ms gives 1 hour and a remainder of 1,800,000 ms, which is 30 minutes,
				// so "1h 30min". At a day or more, 100,000,000 ms prints "1d 3h".
				if (RawInt < (1000 * 60 * 60 * 24)) { return (RawVal / (1000 * 60 * 60)) + "h " + (RawInt % (1000 * 60 * 60) / (1000 * 60)) + "min"; }
				return (RawVal / (1000 * 60 * 60 * 24)) + "d " + (RawInt % (1000 * 60 * 60 * 24) / (1000 * 60 * 60)) + "h";
			}
			catch (Exception E) { cLogManager.LogException(E); return "0"; }
		}

		private static string GetDisplayDuration_Micro(object UnderlyingValue) {
			try {
				int? RawVal = cF4SDHealthCardRawData.GetInteger(UnderlyingValue) ?? 0;
				// Microseconds are shown as milliseconds. 1234 prints "1.2 ms", and from 100,000
				// µs upward the decimal is dropped, so 250000 prints "250 ms".
				if (Math.Abs(RawVal.Value) < 100000) { return (((double)RawVal.Value) / 1000).ToString("0.0") + " ms"; }
				else { return (((double)RawVal.Value) / 1000).ToString("0") + " ms"; }
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "0";
		}

		private static string GetDisplayBits_PerSecond(object UnderlyingValue) {
			try {
				double? RawVal = cF4SDHealthCardRawData.GetDouble(UnderlyingValue) ?? 0;
				double RawValueAbsDouble = Math.Abs(RawVal.Value);
				// The steps are in factors of 1024, and the largest threshold of 1,073,741,824
				// still fits in int arithmetic. For example, 1536 prints "1.5 kBps".
				if (RawValueAbsDouble < (1024)) { return RawVal.Value.ToString("0") + " Bps"; }
				if (RawValueAbsDouble < (1024 * 1024)) { return (RawVal.Value / 1024).ToString("0.0") + " kBps"; }
				if (RawValueAbsDouble < (1024 * 1024 * 1024)) { return (RawVal.Value / 1024 / 1024).ToString("0.0") + " MBps"; }
				return (RawVal.Value / 1024 / 1024 / 1024).ToString("0.0") + " GBps";
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayBytes(object UnderlyingValue) {
			try {
				double? RawVal = cF4SDHealthCardRawData.GetDouble(UnderlyingValue) ?? 0;
				double RawValueAbsDouble = Math.Abs(RawVal.Value);
				// The same 1024-based ladder as the bandwidth formatter applies here. 1536 prints
				// "1.5 kB", and 5,368,709,120 prints "5.0 GB".
				if (RawValueAbsDouble < (1024)) { return RawVal.Value.ToString("0") + " B"; }
				if (RawValueAbsDouble < (1024 * 1024)) { return (RawVal.Value / 1024).ToString("0.0") + " kB"; }
				if (RawValueAbsDouble < (1024 * 1024 * 1024)) { return (RawVal.Value / 1024 / 1024).ToString("0.0") + " MB"; }
				return (RawVal.Value / 1024 / 1024 / 1024).ToString("0.0") + " GB";
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayDuration_Day_Since_Now(object UnderlyingValue , int referencDays = 0)
		{
			try {
				cLogManager.LogEntry($"Debug - DateTime convert value: { UnderlyingValue}");
				DateTime? ConvertedVal;
				if (UnderlyingValue is DateTime)
				{
					ConvertedVal = (DateTime)UnderlyingValue;
				}
				else
				{
					string strVal = cF4SDHealthCardRawData.GetString(UnderlyingValue);
					cLogManager.LogEntry($"Debug - DateTime convert value string: {strVal}");
					if (string.IsNullOrEmpty(strVal))
					{
						return "";
					}
					ConvertedVal = cF4SDHealthCardRawData.GetDateTime(UnderlyingValue);
				}

				if (ConvertedVal == null) { return ""; }

				DateTime DateTimerRawVal = (DateTime)ConvertedVal;
				// The reference point is midnight of today's UTC date, moved back by referencDays.
				// DateTime subtraction ignores Kind, and unlike the date formatters this one does
				// not convert to local time.
				var NowDate = DateTime.UtcNow.Date;
				// Partial days round up. A value 2 days 9 hours before the reference gives 2.375,
				// which prints "3", and a value after the reference gives zero or a negative
				// count.
				return Math.Ceiling( (NowDate.AddDays(-referencDays) - DateTimerRawVal).TotalDays).ToString();
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return "";
		}

		private static string GetDisplayHertz(object UnderlyingValue) {
			try {
				var rawVal = cF4SDHealthCardRawData.GetDouble(UnderlyingValue) ?? 0;

				if (rawVal == null) {
					return string.Empty;
				}

				if (rawVal > 0 && rawVal < 1e-6) { return (rawVal * 1e+9).ToString("0") + " nHz"; }
				if (rawVal > 0 && rawVal < 1e-3) { return (rawVal * 1e+6).ToString("0") + " µHz"; }
				if (rawVal > 0 && rawVal < 1) { return (rawVal * 1e+3).ToString("0") + " mHz"; }
				if (rawVal < 1e+3) { return rawVal.ToString("0") + " Hz"; }
				// Values from 1000 upward are divided into the matching SI unit with two decimals,
				// so 2,400,000,000 prints "2.40 GHz". Below 1000, the value prints as a whole
				// number.
				if (rawVal < 1e+6) { return (rawVal / 1e+3).ToString("0.00") + " kHz"; }
				if (rawVal < 1e+9) { return (rawVal / 1e+6).ToString("0.00") + " MHz"; }
				if (rawVal < 1e+12) { return (rawVal / 1e+9).ToString("0.00") + " GHz"; }

				return (rawVal / 1e+12).ToString("0.00") + " THz";
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return string.Empty;
		}

		private static string GetDisplayMegaHertz(object UnderlyingValue) {
			try {
				var rawVal = cF4SDHealthCardRawData.GetDouble(UnderlyingValue) ?? 0;
				if (rawVal == null) {
					return string.Empty;
				}

				// Megahertz are scaled to hertz so the hertz ladder picks the unit. For example,
				// 3200 becomes 3.2e9 and prints "3.20 GHz".
				return GetDisplayHertz(rawVal * 1e+6);
			}
			catch (Exception E) { cLogManager.LogException(E); }

			return string.Empty;
		}
	}
}
