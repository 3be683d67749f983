/*
 * Holds one help page parsed from an XML node: its name, its minimum version, and the ordered
 * items that the viewer, search and printing read by index. The constructor keeps only those child
 * items whose version range covers the running version. It marks the page as new when a kept
 * item's version is at or above the current major.minor, and lets a Title set the page icon.
 * Search matches against the lower-cased, joined text of all items.
 */
namespace ZalneMex.Help {
using ZalneMex.Render;
using System;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using ZalneMex.Utilities;
using ZalneMex.Languages;

internal class HelpPageData : IHelpItem, IHelpPage {
/// <summary>
/// Child elements with any other name are skipped. Without a name attribute, MyText keeps its
/// default value.
/// </summary>
public HelpPageData(RenderForm NewParent, XmlNode N, String NewImages) {
   MyParent = NewParent;
   if (N.Attributes["name"] != null) {
      MyText = new LangText(N.Attributes["name"].Value);
   }
   if (N.Attributes["version"] != null) {
      MyVersion = new Version(N.Attributes["version"].Value);
   }
   N = N.FirstChild;
   // Only major and minor are compared, so an item marked 4.2 counts as new in any 4.2.x build.
   System.Version V = new Version(Tools.Version.Major, Tools.Version.Minor);
   while (N != null) {
      switch (N.Name) {
         case "Title":
            HelpTitleData Title = new HelpTitleData(N);
            if (IsVersionOK(Title)) {
               if (Title.Version >= V) {
                  MyContainsNew = true;
               }
               // A later title with an icon overrides earlier ones, and pages with no titled icon
               // keep "HelpDocument".
               if (Title.Icon != null) {
                  MyIcon = Title.Icon;
               }
               MyItems.Add(Title);
            }
            break;
         case "SubTitle":
            HelpSubTitleData SubTitle = new HelpSubTitleData(N);
            if (IsVersionOK(SubTitle)) {
               if (SubTitle.Version >= V) {
                  MyContainsNew = true;
               }
               MyItems.Add(SubTitle);
            }
            break;
         case "Text":
            HelpTextData Text = new HelpTextData(N);
            if (IsVersionOK(Text)) {
               if (Text.Version >= V) {
                  MyContainsNew = true;
               }
               MyItems.Add(Text);
            }
            break;
         case "Code":
            HelpCodeData Code = new HelpCodeData(N);
            if (IsVersionOK(Code)) {
               if (Code.Version >= V) {
                  MyContainsNew = true;
               }
               MyItems.Add(Code);
            }
            break;
         case "Image":
            HelpImageData Image = new HelpImageData(MyParent, N, NewImages);
            if (IsVersionOK(Image)) {
               if (Image.Version >= V) {
                  MyContainsNew = true;
               }
               MyItems.Add(Image);
            }
            break;
         case "Sound":
            HelpSoundData Sound = new HelpSoundData(MyParent, N, NewImages);
            if (IsVersionOK(Sound)) {
               if (Sound.Version >= V) {
                  MyContainsNew = true;
               }
               MyItems.Add(Sound);
            }
            break;
         case "Video":
            HelpVideoData Video = new HelpVideoData(MyParent, N);
            if (IsVersionOK(Video)) {
               if (Video.Version >= V) {
                  MyContainsNew = true;
               }
               MyItems.Add(Video);
            }
            break;
         case "VideoList":
            HelpVideoListData VideoList = new HelpVideoListData(MyParent, N);
            if (IsVersionOK(VideoList)) {
               if (VideoList.Version >= V) {
                  MyContainsNew = true;
               }
               MyItems.Add(VideoList);
            }
            break;
         case "Icon":
            HelpIconData Icon = new HelpIconData(N);
            if (IsVersionOK(Icon)) {
               if (Icon.Version >= V) {
                  MyContainsNew = true;
               }
               MyItems.Add(Icon);
               // A non-empty note is moved into a separate code item placed right after the icon,
               // and the icon's note is cleared.
               if (!String.IsNullOrEmpty((String)Icon.Note)) {
                  MyItems.Add(new HelpCodeData((String)Icon.Note));
                  Icon.Note = default(LangText);
               }
            }
            break;
      }
      N = N.NextSibling;
   }
}

public bool ContainsNew {
   get {
      return MyContainsNew;
   }
}

public String Icon {
   get {
      return MyIcon;
   }
}

/// <summary>
/// An item is kept when Version &lt;= running version &lt;= MaxVersion, so a 3.0 to 4.5 range keeps
/// it in 4.2. The second clause keeps every item regardless of its range.
/// </summary>
private bool IsVersionOK(IHelpPageItem V) {
   return (V.Version <= Tools.Version && V.MaxVersion >= Tools.Version) || (Tools.IsVersion4 && Tools.IsDebugPC);
}

private List<IHelpPageItem> MyItems = new List<IHelpPageItem>();
private LangText MyText;
private RenderForm MyParent;

public Version Version {
   get {
      return MyVersion;
   }
}

public void AddItem(IHelpPageItem NewItem) {
   MyItems.Add(NewItem);
}

/// <summary>
/// Only the page text is lowered, so an upper-case word finds no match. An empty word list matches
/// every page.
/// </summary>
public bool ContainsAll(List<String> Words) {
   String S = Tools.StringToLower(BasicText);
   for (int i = 0; i < Words.Count; i++) {
      if (S.IndexOf(Words[i]) == -1) {
         return false;
      }
   }
   return true;
}

/// <summary>
/// Each item's text is prefixed with CRLF, so words from neighbouring items are never run together.
/// </summary>
public String BasicText {
   get {
      StringBuilder SB = new StringBuilder();
      for (int i = 0; i < MyItems.Count; i++) {
         SB.Append("\r\n" + MyItems[i].BasicText);
      }
      return SB.ToString();
   }
}

/// <summary>
/// Pages without a version attribute default to 1.0.
/// </summary>
private Version MyVersion = new Version(1, 0);
private bool MyContainsNew;
private String MyIcon = "HelpDocument";

/// <summary>
/// Always false here; it tells pages apart from folders in the help tree.
/// </summary>
public bool Folder {
   get {
      return false;
   }
}

public int Count {
   get {
      return MyItems.Count;
   }
}

public IHelpPageItem this[int Index] {
   get {
      return MyItems[Index];
   }
}

public LangText Text {
   get {
      return MyText;
   }
   set {
      MyText = value;
   }
}

/// <summary>
/// Called on a language change to reload the page name and each item's text.
/// </summary>
public void Refresh() {
   MyText.Refresh();
   for (int i = 0; i < MyItems.Count; i++) {
      MyItems[i].Refresh();
   }
}
}
}
