/*
 * Supplies the script-side Math object. Each constant property builds a new NumberObject on every
 * read. Each function checks that its arguments are NumberObjects, unwraps them with GetValue,
 * computes with System.Math and wraps the answer in a new NumberObject on the same engine. An
 * argument that is not a NumberObject, including null, makes the function return
 * engine.global.undefined rather than throw. min and max return one of the argument objects
 * itself, and random draws from a Random held by this instance.
 */
using System;
using DalraNia.Scripting.Objects.Errors;

namespace DalraNia.Scripting.Objects
{
	/// <summary>
	/// Summary description for MathObject.
	/// </summary>
	public sealed class MathObject : ObjectBase
	{
		/// <summary>
		/// One generator per MathObject, so successive random() calls on the same instance advance
		/// a single sequence.
		/// </summary>
		private Random R = new Random();
		public MathObject(Engine NewEngine) : base("Math",NewEngine)
		{
			// Sets the inherited defined flag to true; NumberObject.Operate's fallback is one
			// place that tests this flag on results.
			defined = true;
		}

		[Declared]
		public ScriptObject E
		{
			// Each read returns a fresh object, so two reads of a constant are equal in value but
			// are not the same instance.
			get {return new NumberObject(Math.E,engine);}
		}
		[Declared]
		public ScriptObject LN10
		{
			// This constant and the ones below are stored as double literals rather than computed
			// when read.
			get {return new NumberObject(2.302585092994046,engine);}
		}
		[Declared]
		public ScriptObject LN2
		{
			get {return new NumberObject(0.6931471805599453,engine);}
		}
		[Declared]
		public ScriptObject LOG2E
		{
			get {return new NumberObject(1.4426950408889634,engine);}
		}
		[Declared]
		public ScriptObject LOG10E
		{
			get {return new NumberObject(0.4342944819032518,engine);}
		}
		
		[Declared]
		public ScriptObject PI
		{
			get {return new NumberObject(Math.PI,engine);}
		}
		[Declared]
		public ScriptObject SQRT1_2
		{
			get {return new NumberObject(0.7071067811865476,engine);}
		}
		
		[Declared]
		public ScriptObject SQRT2
		{
			get {return new NumberObject(1.4142135623730951,engine);}
		}
		
		[Declared]
		public ScriptObject abs(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					return new NumberObject(Math.Abs((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Abs(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject acos(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					// The int is widened to double, so both branches give the same result. An
					// input outside -1..1, such as acos(2), yields NaN rather than an error.
					return new NumberObject(Math.Acos((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Acos(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject asin(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					return new NumberObject(Math.Asin((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Asin(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject atan(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					return new NumberObject(Math.Atan((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Atan(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject atan2(ScriptObject y,ScriptObject x)
		{
			if ((x is NumberObject) && (y is NumberObject))
			{
				// Arguments are passed as (y, x), the same order Math.Atan2 uses: atan2(1,1) gives
				// about 0.785, a quarter of pi.
				return new NumberObject(Math.Atan2(Convert.ToDouble(y.GetValue()),Convert.ToDouble(x.GetValue())),engine);
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject ceil(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					// An int is already whole, so the argument object itself is returned instead
					// of a new one.
					return x;
				}
				else
				{
					// Math.Ceiling returns a double, so ceil(2.3) stores double 3.0, which
					// toString later prints as "3".
					return new NumberObject(Math.Ceiling(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject cos(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					return new NumberObject(Math.Cos((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Cos(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject exp(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					return new NumberObject(Math.Exp((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Exp(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject floor(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					// As in ceil, a whole int is returned unchanged as the same object.
					return x;
				}
				else
				{
					return new NumberObject(Math.Floor(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}
		
		[Declared]
		public ScriptObject log(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					// Math.Log returns -Infinity for 0 and NaN for negative input, so log(0)
					// prints as "-Infinity" and log(-1) as "NaN".
					return new NumberObject(Math.Log((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Log(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}

		[Declared]
		public ScriptObject tan(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					return new NumberObject(Math.Tan((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Tan(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}

		[Declared]
		public ScriptObject sqrt(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					// A negative input such as sqrt(-4) gives NaN rather than throwing.
					return new NumberObject(Math.Sqrt((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Sqrt(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}

		[Declared]
		public ScriptObject sin(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					return new NumberObject(Math.Sin((int)x.GetValue()),engine);
				}
				else
				{
					return new NumberObject(Math.Sin(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}

		[Declared]
		public ScriptObject round(ScriptObject x)
		{
			if (x is NumberObject)
			{
				if (x.GetValue() is int) //Int
				{
					// Both branches convert to double, so the result is always a double.
					// Math.Round rounds halves to the even neighbour: 2.5 becomes 2 and 3.5
					// becomes 4.
					return new NumberObject(Math.Round(Convert.ToDouble(x.GetValue())),engine);
				}
				else
				{
					return new NumberObject(Math.Round(Convert.ToDouble(x.GetValue())),engine);
				}
			}
			return engine.global.undefined;
		}

		[Declared]
		public ScriptObject random()
		{
			// NextDouble returns a value at least 0 and below 1.
			return new NumberObject(R.NextDouble(),engine);
		}

		[Declared]
		public ScriptObject pow(ScriptObject x,ScriptObject y)
		{
			if ((x is NumberObject) && (y is NumberObject))
			{
				// Both operands are converted to double, so pow(2,3) stores double 8.0, not int 8.
				return new NumberObject(Math.Pow(Convert.ToDouble(x.GetValue()),Convert.ToDouble(y.GetValue())),engine);
			}
			return engine.global.undefined;
		}

		[Declared]
		public ScriptObject min(params ScriptObject [] values)
		{
			// min() with no arguments has nothing to compare and yields undefined.
			if (values.Length == 0) return engine.global.undefined;
			ScriptObject CurrentMin = null;
			for (int i=0;i<values.Length;i++)
			{
				// A single non-number anywhere in the list discards the whole result, even after
				// earlier numbers were accepted.
				if (!(values[i] is NumberObject)) return engine.global.undefined;
				// The first argument seeds the minimum. The strict < keeps the earlier of two
				// equal values, so min(3,1,1) returns the object at index 1.
				if (CurrentMin == null) CurrentMin = values[i];
				else if (Convert.ToDouble(values[i].GetValue()) < Convert.ToDouble(CurrentMin.GetValue())) CurrentMin = values[i];
			}
			return CurrentMin;
		}

		[Declared]
		public ScriptObject max(params ScriptObject [] values)
		{
			if (values.Length == 0) return engine.global.undefined;
			ScriptObject CurrentMax = null;
			for (int i=0;i<values.Length;i++)
			{
				// Mirrors min: any non-number gives undefined, and the strict > keeps the first of
				// equal maxima.
				if (!(values[i] is NumberObject)) return engine.global.undefined;
				if (CurrentMax == null) CurrentMax = values[i];
				else if (Convert.ToDouble(values[i].GetValue()) > Convert.ToDouble(CurrentMax.GetValue())) CurrentMax = values[i];
			}
			return CurrentMax;
		}
	}
}
