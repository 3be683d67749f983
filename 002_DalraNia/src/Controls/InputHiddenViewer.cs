/*
 * Holds the content string read from an InputHidden at construction, plus a settable script id. It
 * adds no drawing or child controls of its own.
 */
using ZalneMex.Render;
using ZalneMex.CustomValues;
using DalraNia.Animation;
using System.Windows.Forms;
using System.Drawing.Imaging;
using ZalneMex;

namespace DalraNia.Controls
{
	class InputHiddenViewer : RenderControl
	{
		#region MyData

		private string MyScriptId;
		private string MyContent;

		#endregion
		#region Constructors

		public InputHiddenViewer(InputHidden NewInputText)
		{
            MyContent = NewInputText.Content;
		}

		#endregion
		#region Properties

		public string ScriptId
		{
			get
			{
				return MyScriptId;
			}
			set
			{
				MyScriptId = value;
			}
		}
		public string Content
		{
			get
			{
				return MyContent;
			}
			set
			{
				if (MyContent != value)
				{
					MyContent = value;
				}
			}
		}

		#endregion
	}
}
