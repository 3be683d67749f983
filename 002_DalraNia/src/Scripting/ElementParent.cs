using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using ZalneMex.Languages;

namespace DalraNia.Scripting
{
	/// <summary>
	/// The slot the last value of an expression came from, so that assignment, ++, --, for-in and
	/// delete can write to it: a scope variable (no owner), a named property of Owner, or an
	/// element of the array Owner.
	/// </summary>
	public sealed class ElementParent
	{
		private ScriptObject MyOwner;
		private string MyName;
		private int MyIndex = -1;

		public ElementParent()
		{
		}

		public ElementParent(ScriptObject NewOwner, string NewName)
		{
			MyOwner = NewOwner;
			MyName = NewName;
		}

		public ElementParent(ScriptObject NewOwner, int NewIndex)
		{
			MyOwner = NewOwner;
			MyIndex = NewIndex;
		}

		public ScriptObject Owner
		{
			get { return MyOwner; }
		}

		public void Set(ScriptObject NewValue, RunBlock RB)
		{
			if (MyName != null)
			{
				if (MyOwner == null)
					RB[MyName] = NewValue;
				else
					MyOwner.setSubValue(MyName, RB, NewValue);
			}
			else if (MyIndex >= 0 && MyOwner != null)
				MyOwner.SetValue(MyIndex, NewValue);
			else
				throw new ErrorException(new ErrorObject(new LangText("~ErrorVariableSet"), RB.engine));
		}

		/// <summary>
		/// Deletes the slot. An array element is left undefined, as the length stays.
		/// </summary>
		public bool Remove(RunBlock RB)
		{
			if (MyName != null)
				return MyOwner == null ? RB.remove(MyName) : MyOwner.remove(MyName);
			if (MyIndex >= 0 && MyOwner != null)
			{
				MyOwner.SetValue(MyIndex, RB.engine.global.undefined);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The path part of the slot, e.g. ".name" or "[2]", for error messages.
		/// </summary>
		public override string ToString()
		{
			if (MyName != null)
				return "." + MyName;
			if (MyIndex >= 0)
				return "[" + MyIndex + "]";
			return "";
		}
	}
}
