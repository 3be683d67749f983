/*
 * Holds one script keyframe on a timeline: an integer time, an optional label and a script body. A
 * frame is built empty for a parent, read from an XML element whose time and label attributes and
 * inner text fill the fields, or copied from another frame under a new parent; ToXml writes the
 * same element shape back. Every position, angle, opacity and visibility member of the timeline
 * frame contract returns a fixed value and discards assignments, so the frame carries only its
 * time, label and script.
 */
using System.Xml;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;

namespace DalraNia.Animation
    {
	/// <summary>
	/// Summary description for ScriptFrame.
	/// </summary>
	internal class ScriptFrame : ITimelineFrame
		{
		#region Field (4) 
							/// <summary>
							/// Owning collection; FindHolder walks upward from it, and both
							/// Duplicate and the copy constructor set a new one rather than keeping
							/// the source's parent.
							/// </summary>
							private FrameScripts MyParent;
private int MyTime;
		private string MyLabel;
			private Script MyScript = new Script();

		#endregion Field 




	#region Constructors (3) 

		public ScriptFrame(FrameScripts NewParent)
			{
			MyParent = NewParent;
			}

		
		/// <summary>
		/// A missing time attribute leaves the time at 0 and a missing label leaves it null; the
		/// inner text, already decoded by the XML reader, becomes the script.
		/// </summary>
		public ScriptFrame(XmlNode N, FrameScripts NewParent)
			{
			if (N.Attributes["time"] != null)
				{
				MyTime = Tools.ToInt(N.Attributes["time"].Value);
				}
			if(N.Attributes["label"] != null)
				{
				MyLabel = N.Attributes["label"].Value;
				}
			MyScript = new Script(N.InnerText);

			MyParent = NewParent;
			}
		
		public ScriptFrame Duplicate(FrameScripts NewParent)
			{
			return new ScriptFrame(this, NewParent);	
			}

		/// <summary>
		/// Frames match only when time, label and script all compare equal; the parent is not
		/// compared.
		/// </summary>
		public bool Match(ScriptFrame OldFrame)
			{
			if (MyTime != OldFrame.Time)
				return false;
			if (MyLabel != OldFrame.Label)
				return false;
			if (MyScript != OldFrame.Script)
				return false;
			return true;
			}

		/// <summary>
		/// A new Script is built from the source's Value, so the copy does not hold the source's
		/// Script object.
		/// </summary>
		public ScriptFrame(ScriptFrame Copy, FrameScripts NewParent)
			{
			MyTime = Copy.Time;
			MyLabel = Copy.Label;
			MyScript = new Script(Copy.Script.Value);
			MyParent = NewParent;		
			}

		#endregion Constructors 

		#region Properties (21) 
		public bool IsScript
				{ 
				get 
					{ 
					return true; 
					} 
				}


		[Editable(Help="~ScriptFrameHelp")]
		public Script Script
			{
			get
				{
				return MyScript;
				}
			set 
				{
				// Assigning an equal value raises no change notification.
				if (MyScript != value)
					{
					MyScript = value;
					GlobalChange.ChangeValue(this, "Script");				
					}
				}
			}
		[Editable(Help="~LabelHelp")]
	public string Label
			{
			get
				{
				return MyLabel;
				}
			set 
				{
				if (MyLabel != value)
					{
					MyLabel = value;
					GlobalChange.ChangeValue(this, "Label");				
					}
				}
			}
		
		
		/// <summary>
		/// The double movie time is compared exactly with the integer frame time: a frame at time 5
		/// is visible at 5.0 but not at 4.9 or 5.5.
		/// </summary>
		public bool IsVisibleAt(double MovieTime)
			{
			return MovieTime == this.Time;
			}
		

		
		public CenterBound CenterBounds
			{
			get
				{
				return new CenterBound();
				}
			set
				{				
				}
			}
		
		
		public bool Hidden
			{
			get
				{
				return false;
				}
			}
		
		public bool Locked
			{
			get
				{
				return false;
				}
			}
		
		public bool Transition
			{
			get
				{
				return false;
				}
			set
				{
				}
			}
		
		public bool Visible
			{
			get
				{
				return true;
				}
			set
				{
				}
			}
		
		public bool UseTimeline
			{
			get
				{
				return true;
				}
			set
				{
				}
			}
		
		public Degrees Angle
			{
			get
				{
				return new Degrees();
				}
			set
				{
				}
			}
		
		public Degrees ActualAngle
			{
			get
				{
				return new Degrees();
				}
			set
				{
				}
			}
		
		public Percent Opacity
			{
			get
				{
				return new Percent();
				}
			set
				{
				}
			}
		
		public Sprite Parent
			{
			get
				{
				return null;
				}
			}
		
		public double X
			{
			get
				{
				return 0;
				}
			set
				{
				}
			}
		
		public double Y
			{
			get
				{
				return 0;
				}
			set
				{
				}
			}
		
		public double ZoomX
			{
			get
				{
				return 0;
				}
			set
				{
				}
			}
		
		public double ZoomY
			{
			get
				{
				return 0;
				}
			set
				{
				}
			}
		
		public Easing SkewX
			{
			get
				{
				return new Easing();
				}
			set
				{
				}
			}

		public Easing SkewY
			{
			get
				{
				return new Easing();
				}
			set
				{
				}
			}

		/// <summary>
		/// Walks two levels above the owning collection and returns null when there is no parent
		/// collection or it has no parent.
		/// </summary>
		public ISceneHolder FindHolder
			{
			get
				{
				if (MyParent != null && MyParent.Parent != null)
					return MyParent.Parent.Parent;
				return null;
				}
			}
		
		public int Time
			{
			get
				{
				return MyTime;
				}
			// Unlike Label and Script, this setter reports a change even when the value is
			// unchanged.
			set
				{
				MyTime = value;
				GlobalChange.ChangeValue(this, "Time");
				}
			}
		#endregion Properties 

     

    #region Methods (1) 

		// Public Methods (1) 

		public string ToXml()
			{
			System.Text.StringBuilder S = new System.Text.StringBuilder();

			// The time attribute is always written, while the label is written only when
			// non-empty; the reading constructor treats both as optional, so a frame written here
			// reads back with the same time and label.
			S.Append("\t\t\t<Script time=\"" + Time + "\"");

			if (string.IsNullOrEmpty(Label) == false)
				S.Append(" label=\"" + Tools.XmlEncode(MyLabel) + "\"");


			S.Append(">" + Tools.XmlEncode(MyScript.ToString()) + "</Script>\r\n");


			return S.ToString();
			}






		#endregion Methods 
		}

    }
