/*
 * Implements the script Date type over a .NET DateTime held through the base class's SetValue and
 * GetValue. The static Date constructor builds that value from seven script numbers, or from the
 * current time. Plain getters read components of the stored value as they are, while each getUTC
 * getter reads them from its ToUniversalTime view. Setters build a new DateTime from a mix of
 * current and given components, store it, and return this object so calls can be chained. UTC
 * setters work on the UTC view and store the ToLocalTime result. Months are zero-based in script
 * and shifted by one at each boundary.
 */
namespace DalraNia.Scripting.Objects
{
	using System;
	using System.Text;

	using DalraNia.Scripting.Objects.Errors;

	public sealed class DateObject : ObjectBase
	{
		public DateObject(DateTime NewDate,Engine NewEngine) : base("Date",NewEngine)
		{
			this.SetValue(NewDate);
		}

		/// <summary>
		/// When all seven arguments are the engine's undefined value, the result is the current
		/// local time. Otherwise each argument is read with Evaluate.GetInt, and the zero-based
		/// script month is raised by one, so 0 means January.
		/// </summary>
		[Declared(DeclaredTypes.Constructor)]
		public static ScriptObject Date(RunBlock RB,ScriptObject year,ScriptObject month,ScriptObject date,ScriptObject hours,ScriptObject minutes,ScriptObject seconds,ScriptObject ms)
		{
			if(year == RB.engine.global.undefined && month == RB.engine.global.undefined && date == RB.engine.global.undefined && hours == RB.engine.global.undefined && minutes == RB.engine.global.undefined && seconds == RB.engine.global.undefined && ms == RB.engine.global.undefined)
				return new DateObject(DateTime.Now,RB.engine);

			int iYear = 	Evaluate.GetInt(year);
			int iMonth = 	Evaluate.GetInt(month) + 1;
			int iDate = 	Evaluate.GetInt(date);
			int iHour = 	Evaluate.GetInt(hours);
			int iMinute = 	Evaluate.GetInt(minutes);
			int iSecond = 	Evaluate.GetInt(seconds);
			int iMill = 	Evaluate.GetInt(ms);

			// Day, month and year at or below zero are raised to 1 before the two-digit year rule
			// runs. A year of 0 therefore becomes 1 and then 1901, a month of -1 becomes 0 and
			// then 1, and a year of 99 gives 1999.
			if(iDate <= 0)
				iDate = 1;

			if(iMonth <= 0)
				iMonth = 1;

			if(iYear <= 0)
				iYear = 1;

			if(iYear < 100)
				iYear = iYear + 1900;

			// Values still out of range, such as a script month of 12 (giving 13) or an hour of
			// 24, make the DateTime constructor throw ArgumentOutOfRangeException.
			return new DateObject(new DateTime(iYear,iMonth,iDate,iHour,iMinute,iSecond,iMill),RB.engine);
		}

		#region DateMethods

		[Declared]
		public override ScriptObject toString()
		{
			string Out = toLocaleDateString().ToString() + " " + toLocaleTimeString().ToString() + " (UTC ";
			// DateTime subtraction ignores Kind, so subtracting the UTC view from the stored value
			// gives the local offset. In a zone two hours ahead of UTC, ts is +2:00 and the text
			// ends "(UTC +0200)".
			System.TimeSpan ts = (DateTime)this.GetValue() - ((DateTime)this.GetValue()).ToUniversalTime();
			// The sign comes from TotalMinutes rather than Hours, so an offset of -0:30, whose
			// Hours is 0, still prints "-0030". Math.Abs and the zero padding then give two digits
			// each for hours and minutes.
			if(ts.TotalMinutes < 0)
				Out += "-";
			else
				Out += "+";

			if(Math.Abs(ts.Hours) < 10)
				Out += "0";

			Out += Math.Abs(ts.Hours).ToString();

			if(Math.Abs(ts.Minutes) < 10)
				Out += "0";

			Out += Math.Abs(ts.Minutes).ToString();

			Out += ")";

			return new StringObject(Out,this.engine);
		}

		[Declared]
		public StringObject toUTCString()
		{
			// Both parts convert to UTC themselves, so the text describes the same instant in UTC.
			return new StringObject(toDateString().ToString() + " " + toTimeString().ToString() + " UTC",this.engine);
		}

		[Declared]
		public static ScriptObject parse(ScriptObject x)
		{
			try
			{
				// DateTime.Parse follows the current culture and treats a string without a zone as
				// local time, which ToUniversalTime then shifts.
				DateTime Date = DateTime.Parse(Evaluate.GetString(x));
				DateTime dateUTC = Date.ToUniversalTime();
				// This epoch is built with the UTC kind, so it is not shifted by the local zone.
				// The result is a double of milliseconds and keeps fractions.
				DateTime dateUTC2 = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
				return new NumberObject((double)((TimeSpan)(dateUTC - dateUTC2)).TotalMilliseconds,x.engine);
			}
			catch
			{
				// Any exception from parsing or conversion is replaced by a script ErrorException
				// carrying the ~ErrorBadDate key and the input text.
				throw new ErrorException(new ErrorObject(new ZalneMex.Languages.LangText("~ErrorBadDate," + Evaluate.GetString(x)),x.engine));
			}
		}

		[Declared]
		public StringObject toDateString()
		{
			// The day name comes from the DayOfWeek enum name and is always English. The rest
			// follows the current culture's long date pattern.
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new StringObject(((System.DayOfWeek)d.DayOfWeek).ToString() + ", " + d.ToLongDateString(),this.engine);
		}

		[Declared]
		public StringObject  toLocaleDateString()
		{
			DateTime d = (DateTime)this.GetValue();
			// Same format as toDateString, but applied to the stored value without conversion to
			// UTC.
			return new StringObject(((System.DayOfWeek)d.DayOfWeek).ToString() + ", " + d.ToLongDateString(),this.engine);
		}

		[Declared]
		public StringObject toTimeString()
		{
			DateTime dateUTC = ((DateTime)this.GetValue()).ToUniversalTime();
			return new StringObject(dateUTC.ToLongTimeString(),this.engine);
		}

		[Declared]
		public StringObject toLocaleTimeString()
		{
			DateTime d = (DateTime)this.GetValue();
			return new StringObject(d.ToLongTimeString(),this.engine);
		}

		[Declared]
		public ScriptObject getTime()
		{
			DateTime dateUTC = ((DateTime)this.GetValue()).ToUniversalTime();
			DateTime dateUTC2 = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			// The stored value is converted to UTC before subtracting, and the result is rounded to
			// whole milliseconds.
			return new NumberObject(Math.Round((double)((TimeSpan)(dateUTC - dateUTC2)).TotalMilliseconds),this.engine);
		}


		[Declared]
		public ScriptObject getFullYear()
		{
			DateTime d = (DateTime)this.GetValue();
			return new NumberObject(d.Year,this.engine);
		}

		[Declared]
		public ScriptObject getUTCFullYear()
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject(d.Year,this.engine);
		}

		[Declared]
		public ScriptObject getMonth()
		{
			DateTime d = (DateTime)this.GetValue();
			// Month is returned zero-based to match the constructor and the setters, so March
			// gives 2.
			return new NumberObject(d.Month-1,this.engine);
		}

		[Declared]
		public ScriptObject getUTCMonth()
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject(d.Month-1,this.engine);
		}

		[Declared]
		public ScriptObject getDate()
		{
			DateTime d = (DateTime)this.GetValue();
			return new NumberObject(d.Day,this.engine);
		}

		[Declared]
		public ScriptObject getUTCDate()
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject(d.Day,this.engine);
		}

		[Declared]
		public ScriptObject getDay()
		{
			DateTime d = (DateTime)this.GetValue();
			// DayOfWeek casts to 0 for Sunday through 6 for Saturday.
			return new NumberObject((int)d.DayOfWeek,this.engine);
		}

		[Declared]
		public ScriptObject getUTCDay()
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject((int)d.DayOfWeek,this.engine);
		}

		[Declared]
		public ScriptObject getHours()
		{
			DateTime d = (DateTime)this.GetValue();
			return new NumberObject((int)d.Hour,this.engine);
		}

		[Declared]
		public ScriptObject getUTCHours()
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject(d.Hour,this.engine);
		}

		[Declared]
		public ScriptObject getMinutes()
		{
			DateTime d = (DateTime)this.GetValue();
			return new NumberObject(d.Minute,this.engine);
		}

		[Declared]
		public ScriptObject getUTCMinutes()
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject(d.Minute,this.engine);
		}

		[Declared]
		public ScriptObject getSeconds()
		{
			DateTime d = (DateTime)this.GetValue();
			return new NumberObject(d.Second,this.engine);
		}

		[Declared]
		public ScriptObject getUTCSeconds()
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject(d.Second,this.engine);
		}

		[Declared]
		public ScriptObject getMilliseconds()
		{
			DateTime d = (DateTime)this.GetValue();
			return new NumberObject(d.Millisecond,this.engine);
		}

		[Declared]
		public ScriptObject getUTCMilliseconds()
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject(d.Millisecond,this.engine);
		}

		[Declared]
		public ScriptObject getTimezoneOffset()
		{
			// dateUTC holds the stored value and dateUTC2 its UTC view, so the result is UTC minus
			// local in minutes. A zone two hours ahead gives -120, and a zone five hours behind
			// gives 300.
			DateTime dateUTC = (DateTime)this.GetValue();
			DateTime dateUTC2 = ((DateTime)this.GetValue()).ToUniversalTime();
			return new NumberObject((double)((TimeSpan)(dateUTC2 - dateUTC)).TotalMinutes,this.engine);
		}

		[Declared]
		public ScriptObject setTime(ScriptObject time)
		{
			// The value starts at the epoch's ticks. A NumberObject argument adds its milliseconds
			// times 10,000 ticks, so 1000 gives one second past the epoch in UTC. Any other
			// argument leaves the value at the epoch. Convert.ToInt64 rounds a fractional double
			// to the nearest integer, with ties going to even.
			long newVal = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc).Ticks;

			if(time is NumberObject)
				newVal += Convert.ToInt64(time.GetValue()) * TimeSpan.TicksPerMillisecond;

			// The UTC result is stored converted to local time, like the values the other setters
			// write.
			this.SetValue(new DateTime(newVal,DateTimeKind.Utc).ToLocalTime());

			return this;
		}

		[Declared]
		public ScriptObject setMilliseconds(ScriptObject ms)
		{
			// Declared under both names; this one forwards to setMillieconds.
			return setMillieconds(ms);
		}

		[Declared]
		public ScriptObject setMillieconds(ScriptObject ms)
		{
			// Each setter keeps the current components it is not given. Values outside a
			// component's range, such as 1000 ms or 60 seconds, throw ArgumentOutOfRangeException
			// from the DateTime constructor; they do not carry into the next unit.
			DateTime d = (DateTime)this.GetValue();

			int iMill;

			// A null argument sets milliseconds to 0.
			if(ms == null)
				iMill = 0;
			else
				iMill = Evaluate.GetInt(ms);

			this.SetValue(new DateTime(d.Year,d.Month,d.Day,d.Hour,d.Minute,d.Second,iMill));

			return this;
		}

		[Declared]
		public ScriptObject setUTCMilliseconds(ScriptObject ms)
		{
			// Components are read from the UTC view of the value, and the rebuilt DateTime holds
			// those UTC components as UTC before it is stored as local time.
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();

			int iMill;

			if(ms == null)
				iMill = 0;
			else
				iMill = Evaluate.GetInt(ms);

			this.SetValue(new DateTime(d.Year,d.Month,d.Day,d.Hour,d.Minute,d.Second,iMill,DateTimeKind.Utc).ToLocalTime());

			return this;
		}

		[Declared]
		public ScriptObject setSeconds(ScriptObject sec,ScriptObject ms)
		{
			DateTime d = (DateTime)this.GetValue();

			int iSec;
			int iMill;

			// The leading argument defaults to 0 when null, while later null arguments keep the
			// current value. setMinutes, setHours and their UTC forms follow the same rule.
			if(sec == null)
				iSec = 0;
			else
				iSec = Evaluate.GetInt(sec);

			if(ms == null)
				iMill = d.Millisecond;
			else
				iMill = Evaluate.GetInt(ms);

			this.SetValue(new DateTime(d.Year,d.Month,d.Day,d.Hour,d.Minute,iSec,iMill));

			return this;
		}

		[Declared]
		public ScriptObject setUTCSeconds(ScriptObject sec,ScriptObject ms)
		{
			// UTC variants read the components from the UTC view, rebuild them with
			// DateTimeKind.Utc, and convert back to local time before storing.
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();

			int iSec;
			int iMill;

			if(sec == null)
				iSec = 0;
			else
				iSec = Evaluate.GetInt(sec);

			if(ms == null)
				iMill = d.Millisecond;
			else
				iMill = Evaluate.GetInt(ms);

			this.SetValue(new DateTime(d.Year,d.Month,d.Day,d.Hour,d.Minute,iSec,iMill,DateTimeKind.Utc).ToLocalTime());

			return this;
		}

		[Declared]
		public ScriptObject setMinutes(ScriptObject min,ScriptObject sec,ScriptObject ms)
		{
			DateTime d = (DateTime)this.GetValue();

			int iMin;
			int iSec;
			int iMill;

			if(min == null)
				iMin = 0;
			else
				iMin = Evaluate.GetInt(min);

			if(sec == null)
				iSec = d.Second;
			else
				iSec = Evaluate.GetInt(sec);

			if(ms == null)
				iMill = d.Millisecond;
			else
				iMill = Evaluate.GetInt(ms);

			this.SetValue(new DateTime(d.Year,d.Month,d.Day,d.Hour,iMin,iSec,iMill));

			return this;
		}

		[Declared]
		public ScriptObject setUTCMinutes(ScriptObject min,ScriptObject sec,ScriptObject ms)
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();

			int iMin;
			int iSec;
			int iMill;

			if(min == null)
				iMin = 0;
			else
				iMin = Evaluate.GetInt(min);

			if(sec == null)
				iSec = d.Second;
			else
				iSec = Evaluate.GetInt(sec);

			if(ms == null)
				iMill = d.Millisecond;
			else
				iMill = Evaluate.GetInt(ms);

			this.SetValue(new DateTime(d.Year,d.Month,d.Day,d.Hour,iMin,iSec,iMill,DateTimeKind.Utc).ToLocalTime());

			return this;
		}

		[Declared]
		public ScriptObject setHours(ScriptObject hour,ScriptObject min,ScriptObject sec,ScriptObject ms)
		{
			DateTime d = (DateTime)this.GetValue();

			int iHour;
			int iMin;
			int iSec;
			int iMill;

			if(hour == null)
				iHour = 0;
			else
				iHour = Evaluate.GetInt(hour);

			if(min == null)
				iMin = d.Minute;
			else
				iMin = Evaluate.GetInt(min);

			if(sec == null)
				iSec = d.Second;
			else
				iSec = Evaluate.GetInt(sec);

			if(ms == null)
				iMill = d.Millisecond;
			else
				iMill = Evaluate.GetInt(ms);

			this.SetValue(new DateTime(d.Year,d.Month,d.Day,iHour,iMin,iSec,iMill));

			return this;
		}

		[Declared]
		public ScriptObject setUTCHours(ScriptObject hour,ScriptObject min,ScriptObject sec,ScriptObject ms)
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();

			int iHour;
			int iMin;
			int iSec;
			int iMill;

			if(hour == null)
				iHour = 0;
			else
				iHour = Evaluate.GetInt(hour);

			if(min == null)
				iMin = d.Minute;
			else
				iMin = Evaluate.GetInt(min);

			if(sec == null)
				iSec = d.Second;
			else
				iSec = Evaluate.GetInt(sec);

			if(ms == null)
				iMill = d.Millisecond;
			else
				iMill = Evaluate.GetInt(ms);

			this.SetValue(new DateTime(d.Year,d.Month,d.Day,iHour,iMin,iSec,iMill,DateTimeKind.Utc).ToLocalTime());

			return this;
		}

		[Declared]
		public ScriptObject setFullYear(ScriptObject year,ScriptObject month,ScriptObject date)
		{
			DateTime d = (DateTime)this.GetValue();

			int iYear;
			int iMonth;
			int iDate;

			// A null year becomes 0 and then 1900. Any year below 100, negatives included, gets
			// 1900 added, so 50 gives 1950 and -5 gives 1895. Unlike the constructor, there is no
			// clamp at zero.
			if(year == null)
				iYear = 0;
			else
				iYear = Evaluate.GetInt(year);

			if(iYear < 100)
				iYear = iYear + 1900;

			// The month argument is zero-based and raised by one. A null month or date keeps the
			// current value.
			if(month == null)
				iMonth = d.Month;
			else
				iMonth = Evaluate.GetInt(month) + 1;

			if(date == null)
				iDate = d.Day;
			else
				iDate = Evaluate.GetInt(date);

			// Because the day is kept, moving 29 February to a non-leap year makes the DateTime
			// constructor throw.
			this.SetValue(new DateTime(iYear,iMonth,iDate,d.Hour,d.Minute,d.Second,d.Millisecond));

			return this;
		}

		[Declared]
		public ScriptObject setUTCFullYear(ScriptObject year,ScriptObject month,ScriptObject date)
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();

			int iYear;
			int iMonth;
			int iDate;

			if(year == null)
				iYear = 0;
			else
				iYear = Evaluate.GetInt(year);

			if(iYear < 100)
				iYear = iYear + 1900;

			if(month == null)
				iMonth = d.Month;
			else
				iMonth = Evaluate.GetInt(month) + 1;

			if(date == null)
				iDate = d.Day;
			else
				iDate = Evaluate.GetInt(date);

			this.SetValue(new DateTime(iYear,iMonth,iDate,d.Hour,d.Minute,d.Second,d.Millisecond,DateTimeKind.Utc).ToLocalTime());

			return this;
		}

		[Declared]
		public ScriptObject setMonth(ScriptObject month,ScriptObject date)
		{
			DateTime d = (DateTime)this.GetValue();

			int iMonth;
			int iDate;

			// A null month means January rather than the current month. Setting month 1 on a 31
			// January value asks for February 31 and throws.
			if(month == null)
				iMonth = 1;
			else
				iMonth = Evaluate.GetInt(month) + 1;

			if(date == null)
				iDate = d.Day;
			else
				iDate = Evaluate.GetInt(date);

			this.SetValue(new DateTime(d.Year,iMonth,iDate,d.Hour,d.Minute,d.Second,d.Millisecond));

			return this;
		}

		[Declared]
		public ScriptObject setUTCMonth(ScriptObject month,ScriptObject date)
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();

			int iMonth;
			int iDate;

			if(month == null)
				iMonth = 1;
			else
				iMonth = Evaluate.GetInt(month) + 1;

			if(date == null)
				iDate = d.Day;
			else
				iDate = Evaluate.GetInt(date);

			this.SetValue(new DateTime(d.Year,iMonth,iDate,d.Hour,d.Minute,d.Second,d.Millisecond,DateTimeKind.Utc).ToLocalTime());

			return this;
		}

		[Declared]
		public ScriptObject setDate(ScriptObject date)
		{
			DateTime d = (DateTime)this.GetValue();

			int iDate;

			// A null argument means day 1.
			if(date == null)
				iDate = 1;
			else
				iDate = Evaluate.GetInt(date);

			this.SetValue(new DateTime(d.Year,d.Month,iDate,d.Hour,d.Minute,d.Second,d.Millisecond));

			return this;
		}

		[Declared]
		public ScriptObject setUTCDate(ScriptObject date)
		{
			DateTime d = ((DateTime)this.GetValue()).ToUniversalTime();

			int iDate;

			if(date == null)
				iDate = 1;
			else
				iDate = Evaluate.GetInt(date);

			this.SetValue(new DateTime(d.Year,d.Month,iDate,d.Hour,d.Minute,d.Second,d.Millisecond,DateTimeKind.Utc).ToLocalTime());

			return this;
		}

		#endregion
	}
}
