using DalraNia.Scripting.Objects;

namespace DalraNia.Scripting
{
	/// <summary>
	/// How a statement left its block: the flow type, the label a break or continue names, and
	/// the value a return carries. RunBlock.Flow holds one; loops and functions read and clear it.
	/// </summary>
	public sealed class ProgramFlow
	{
		private FlowTypes MyFlowType;
		private string MyLabel;
		private ScriptObject MyReturnValue;

		public ProgramFlow() : this(FlowTypes.None)
		{
		}

		public ProgramFlow(FlowTypes NewFlowType) : this(NewFlowType, null)
		{
		}

		/// <summary>
		/// An unlabelled break or continue gets "", because the loops read Label.Length.
		/// </summary>
		public ProgramFlow(FlowTypes NewFlowType, string NewLabel)
		{
			MyFlowType = NewFlowType;
			MyLabel = NewLabel == null ? "" : NewLabel;
		}

		public ProgramFlow(ScriptObject NewReturnValue) : this(FlowTypes.Return)
		{
			MyReturnValue = NewReturnValue;
		}

		public FlowTypes FlowType { get { return MyFlowType; } }

		public string Label { get { return MyLabel; } }

		public ScriptObject ReturnValue { get { return MyReturnValue; } }
	}
}
