/*
 * Represents one image entry on a help page, read from an XML node whose inner text names an
 * embedded image and whose attributes set a version range and whether the image can be saved.
 * Measure, Render and Click all fetch the image through HelpImageManager under the key folder plus
 * dot plus name, so they share one cached copy. Height and PrintHeight hold only what the last
 * Measure or Render stored.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using ZalneMex.Render;

namespace ZalneMex.Help {
	class HelpImageData:IHelpPageItem {
		int MyHeight;
		int MyPrintHeight;
		string MyImage;
		string MyImageFolder;
		bool MySave;
		RenderForm MyParent;

		/// <summary>
		/// Used when the node has no version attributes: the range starts at 1.0 and has an
		/// effectively unbounded maximum.
		/// </summary>
		Version MyVersion=new Version(1,0);
		Version MyMaxVersion=new Version(int.MaxValue,0);

		public HelpImageData(RenderForm NewParent,XmlNode N,string NewImages) {
			MyParent=NewParent;
			if(N.Attributes["maxversion"]!=null) {
				MyMaxVersion=new Version(N.Attributes["maxversion"].Value);
			}
			if(N.Attributes["version"]!=null) {
				MyVersion=new Version(N.Attributes["version"].Value);
			}
			// Convert.ToBoolean accepts "true" or "false" in any letter case and throws on other
			// text, as the Version constructor does on a malformed number.
			if(N.Attributes["save"]!=null) {
				MySave=Convert.ToBoolean(N.Attributes["save"].Value);
			}
			MyImageFolder=NewImages;
			MyImage=N.InnerText;
		}

		/// <summary>
		/// Images give search no words, no match and no plain text.
		/// </summary>
		public void GetSearchWords(Dictionary<string,int> NewWords) {
		}

		public bool Contains(List<string> Words) {
			return(false);
		}

		public string BasicText {
			get {
				return(null);
			}
		}

		public ClickableTypes Clickable {
			get {
				if(Save) {
					return(ClickableTypes.Button);
				} else {
					return(ClickableTypes.None);
				}
			}
		}

		public void Click(Render.RenderControl Parent,Point P) {
			// Does nothing for an empty name or a missing resource; otherwise the dialog starts in
			// the recent directory with the image name as the file name.
			if(!String.IsNullOrEmpty(MyImage)) {
				RenderImage Image=HelpImageManager.Get(MyImageFolder+"."+MyImage);
				if(Image!=null) {
					ZalneMex.Render.SaveFileDialog SaveD=new ZalneMex.Render.SaveFileDialog();
					SaveD.Filter="Image (*.png)|*.png;";
					SaveD.FilterIndex=1;
					SaveD.InitialDirectory=SoftwareSettings.GetRecentDirectory();
					SaveD.FileName=MyImage;
					ZalneMex.Render.DialogResult R=SaveD.ShowDialog(MyParent);
					if(R==ZalneMex.Render.DialogResult.OK) {
						Image.Save(SaveD.FileName);
					}
				}
			}
		}

		public Version Version {
			get {
				return(MyVersion);
			}
		}

		public Version MaxVersion {
			get {
				return(MyMaxVersion);
			}
		}

		public bool Save {
			get {
				return(MySave);
			}
			set {
				MySave=value;
			}
		}
		public string Image {
			get {
				return(MyImage);
			}
			set {
				MyImage=value;
			}
		}

		public void Refresh() {
		}
		public int Height {
			get {
				return(MyHeight);
			}
		}
		public int PrintHeight {
			get {
				return(MyPrintHeight);
			}
		}
		public void Measure(RenderGraphics Canvas,int Width,float Scale,bool Print) {
			if(!String.IsNullOrEmpty(MyImage)) {
				RenderImage Image=HelpImageManager.Get(MyImageFolder+"."+MyImage);
				if(Image==null) {
					MyPrintHeight=10;
					MyHeight=10;
					return;
				}
				float RealWidth=Image.Width*Scale;
				float RealHeight=Image.Height*Scale;
				// Wide images shrink proportionally: a 400x200 image at Scale 1.5 becomes 600x300,
				// and with Width 480 the factor 0.8 gives 480x240, so the stored height is 250
				// with the 10 pixel margin.
				if(RealWidth>Width) {
					float Shrink=Width/RealWidth;
					RealWidth*=Shrink;
					RealHeight*=Shrink;
				}
				// Only the height for the current mode changes, so screen and print layouts each
				// need their own call.
				if(Print) {
					MyPrintHeight=(int)RealHeight+10;
				} else {
					MyHeight=(int)RealHeight+10;
				}
			} else {
				MyPrintHeight=10;
				MyHeight=10;
			}
		}
		public void Render(RenderGraphics Canvas,int Left,int Top,int Width,float Scale,bool Over,bool Pressed,bool Print,List<string> Search) {
			if(!String.IsNullOrEmpty(MyImage)) {
				RenderImage Image=HelpImageManager.Get(MyImageFolder+"."+MyImage);
				if(Image==null) {
					MyPrintHeight=10;
					MyHeight=10;
					return;
				}
				float RealWidth=Image.Width*Scale;
				float RealHeight=Image.Height*Scale;
				if(RealWidth>Width) {
					float Shrink=Width/RealWidth;
					RealWidth*=Shrink;
					RealHeight*=Shrink;
				}
				Canvas.DrawImage(Image,Left,Top,(int)RealWidth,(int)RealHeight);
				// With saving on, the image name is drawn to the right of the image, in white
				// while hovered or pressed.
				if(Save) {
					if(Over||Pressed) {
						Utilities.Art.DrawTextInCenterLeft(Canvas,MyImage,Scale*16,RenderBrush.White,new Rectangle(Left+(int)RealWidth+10,Top,Width-10-(int)RealWidth-Left,(int)RealHeight));
					} else {
						Utilities.Art.DrawTextInCenterLeft(Canvas,MyImage,Scale*16,Utilities.ArtColors.InputTextBrush,new Rectangle(Left+(int)RealWidth+10,Top,Width-10-(int)RealWidth-Left,(int)RealHeight));
					}
				}
			}
		}
	}
}
