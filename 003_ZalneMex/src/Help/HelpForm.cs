/*
 * Shows a single help window that pairs a contents tree with a document viewer, and lets the user
 * browse, search, zoom and print help pages. Show keeps one instance in MyHelp. It creates the
 * form on first use and only reloads the existing one afterwards, and Dispose clears that
 * reference. Choosing a contents item, a search result or a toolbar command all come down to
 * swapping MyDocumentViewer.Page, resetting the scroll offsets and updating the viewer panel's
 * caption. Printing walks page items in order across printer sheets, and the Print fields carry
 * the position from one sheet callback to the next.
 */
namespace ZalneMex.Help {
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Controls;
using ZalneMex.Menus;
using ZalneMex.Utilities;
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Collections.Generic;

/// <summary>
/// Implements IKeyControl so that shortcut ids can be passed from the document viewer up through
/// its parent controls, as RunShortcut does.
/// </summary>
public class HelpForm : RenderForm, IKeyControl {
/// <summary>
/// When a form already exists, only LoadMax is called and the File and NewImages arguments are
/// ignored, so a later call with another file still shows the first file's data.
/// </summary>
public static void Show(String File, String NewImages) {
   if (MyHelp == null) {
      MyHelp = new HelpForm(File, NewImages);
   }
   else {
      MyHelp.LoadMax();
   }
   MyHelp.Show();
   MyHelp.BringToFront();
}

private HelpData MyData;
private PanelManager MyPanelManager = new PanelManager("Help", 0.2);
private Contents MyContents = new Contents();
private DocumentViewer MyDocumentViewer = new DocumentViewer();
private PanelLabel ZoomLabel;
private EditPanel MyPanelContents = new EditPanel();
private EditPanel MyPanelDocumentViewer = new EditPanel();
/// <summary>
/// Results of the latest search; null until the first search runs.
/// </summary>
private List<HelpSearchResult> MySearchResults;
/// <summary>
/// Passed to MyData.Search on each search, then handed to the viewer and to every printed item's
/// Render call, so printouts use the same search words.
/// </summary>
private List<String> MySearchWords = new List<String>();
private ScrollControl MyScrollDocument = new ScrollControl();
private ScrollControl MyScrollContents = new ScrollControl();

/// <summary>
/// Builds the data first so the viewer can open on the first page before the panels, toolbar
/// commands and scroll controls are wired. LoadMax(false) runs last, after the 840x500 default
/// inner size is applied.
/// </summary>
public HelpForm(String File, String NewImages) : base(true, true) {
   MyData = new HelpData(this, File, NewImages);
   MyContents.Data = MyData;
   MyDocumentViewer.Page = MyData.GetFirstPage();
   MyPanelDocumentViewer.Text = MyDocumentViewer.Page.Text;
   MyPanelDocumentViewer.AddRepeatButton("ZoomPlus", "~ZoomPlusHelp", ImageManager.Get("ZoomPlus"));
   ZoomLabel = MyPanelDocumentViewer.AddLabel(50);
   ZoomLabel.Text = new LangText(MyDocumentViewer.Zoom + "%");
   MyPanelDocumentViewer.AddRepeatButton("ZoomMinus", "~ZoomMinusHelp", ImageManager.Get("ZoomMinus"));
   // Buttons on the viewer panel report their ids through OnSelect, which is forwarded to
   // OnToolBarSelect so that the panel's zoom buttons act exactly like the toolbar entries.
   MyPanelDocumentViewer.OnSelect += new VString(MyPanelDocumentViewer_OnSelect);
   Icon = ImageManager.GetIconFromImage("Help");
   Version Version = Tools.Version;
   Text = SoftwareSettings.FullSoftwareName + " " + Version.Major + "." + Version.Minor + " " + Lang.Get("Help");
   // The panels are in place before the toolbar grows, since each new button resizes the form.
   Controls.Add(MyPanelManager);
   MyPanelManager.SetControls(MyPanelContents, MyPanelDocumentViewer);
   ToolBar.OnSearch += new IntObjectString(MyToolBar_OnSearch);
   ToolBar.Add("~Print", "Print", null, ImageManager.Get("Printer"), "~TopFile", new ShortcutKey(Keys.Control, Keys.P));
   ToolBar.Add("~PrintAll", "PrintAll", null, ImageManager.Get("Printer"), "~TopFile");
   ToolBar.Add("~Quit", "Quit", null, ImageManager.Get("Delete"), "~TopFile", new ShortcutKey(Keys.Control, Keys.Q));
   ToolBar.Add("~ZoomPlus", "ZoomPlus", "~ZoomHelp", ImageManager.Get("ZoomPlus"), "~TopDocument", new ShortcutKey(Keys.Alt, Keys.Up));
   ToolBar.Add("~ZoomMinus", "ZoomMinus", "~ZoomHelp", ImageManager.Get("ZoomMinus"), "~TopDocument", new ShortcutKey(Keys.Alt, Keys.Down));
   ToolBar.Add("~NextSearch", "NextSearch", "~NextSearchHelp", ImageManager.Get("Search"), "~TopDocument", new ShortcutKey(Keys.F3));
   // The entries below pass ".Move" where others pass a top menu id, which groups the arrow and
   // page keys under this Move entry.
   ToolBar.Add("~Move", "Move", null, null, "~TopDocument");
   ToolBar.Add("~MoveLeft", "MoveLeft", null, null, ".Move", new ShortcutKey(Keys.Left));
   ToolBar.Add("~MoveRight", "MoveRight", null, null, ".Move", new ShortcutKey(Keys.Right));
   ToolBar.Add("~MoveUp", "MoveUp", null, null, ".Move", new ShortcutKey(Keys.Up));
   ToolBar.Add("~MoveDown", "MoveDown", null, null, ".Move", new ShortcutKey(Keys.Down));
   ToolBar.Add("~MoveFastLeft", "MoveFastLeft", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Left));
   ToolBar.Add("~MoveFastRight", "MoveFastRight", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Right));
   ToolBar.Add("~MoveFastUp", "MoveFastUp", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Up));
   ToolBar.Add("~MoveFastDown", "MoveFastDown", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Down));
   ToolBar.Add("~PageUp", "PageUp", null, null, ".Move", new ShortcutKey(Keys.PageUp));
   ToolBar.Add("~PageDown", "PageDown", null, null, ".Move", new ShortcutKey(Keys.PageDown));
   ToolBar.AddBasicHelp();
   ToolBar.AddSearch(false);
   MyContents.BackColor = RenderColors.White;
   MyDocumentViewer.BackColor = RenderColors.White;
   MyPanelContents.Control = MyScrollContents;
   MyScrollContents.Control = MyContents;
   MyScrollContents.Bars = ScrollControlBars.Both;
   MyPanelContents.Text = new LangText("~Contents");
   MyContents.OnFocusItem += new VNestItem(MyContents_OnSelect);
   MyContents.OnShow += new VNestItem(MyContents_OnShow);
   MyPanelDocumentViewer.Control = MyScrollDocument;
   MyScrollDocument.Control = MyDocumentViewer;
   MyScrollDocument.Bars = ScrollControlBars.Both;
   
   SetInnerSize(new Size(840, 500));

   LoadMax(false);
   // Subscribed here and unsubscribed in Dispose, so a closed form stops receiving language
   // changes.
   DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
}

/// <summary>
/// Scrolls the contents pane until the shown item's bounds are visible.
/// </summary>
private void MyContents_OnShow(NestItem Item) {
   MyScrollContents.ShowBox(Item.Bounds);
}

private void MyPanelDocumentViewer_OnSelect(string Value1) {
   OnToolBarSelect(null, Value1);
}

/// <summary>
/// Logs the query, runs it against MyData and replaces the viewed page with a result list page. The
/// return value is the hit count, so three matching pages return 3.
/// </summary>
private int MyToolBar_OnSearch(object Value1, string Value2) {
   Tools.Track(Tools.PlatformCode + "SearchHelp2," + Value2 + "," + DalreTo.Language);
   MySearchResults = MyData.Search(Value2, MySearchWords);
   MyDocumentViewer.SearchWords = MySearchWords;
   HelpSearchPage P = new HelpSearchPage(MySearchResults, MySearchWords);
   P.OnClickPage += new VObject(P_OnClickPage);
   MyDocumentViewer.Page = P;
   // Resets to the top so the result list doesn't open at the previous page's scroll offset.
   MyScrollDocument.VerticalValue = 0;
   return MySearchResults.Count;
}

/// <summary>
/// When a result carries Alternative words, they are joined with single spaces and searched again
/// through the toolbar instead of a page being opened. For example, ["foo","bar"] becomes "foo
/// bar".
/// </summary>
private void P_OnClickPage(object Value) {
   HelpSearchResult Result = (HelpSearchResult)Value;
   if (Result.Alternative != null) {
      String S = null;
      for (int i = 0; i < Result.Alternative.Count; i++) {
         if (i > 0) {
            S += " ";
         }
         S += Result.Alternative[i];
      }
      ToolBar.Search(S);
      Tools.Track(Tools.PlatformCode + "HelpSearchAlt," + S);
      return;
   }
   MyScrollDocument.HorizontalValue = 0;
   MyScrollDocument.VerticalValue = 0;
   MyDocumentViewer.Page = Result.Page;
   if (Result.Page == null) {
      MyScrollDocument.VerticalValue = 0;
   }
   else {
      MyPanelDocumentViewer.Text = Result.Page.Text;
      int Y = 0;
      // Adds up the heights of the items before Result.Index to scroll to the matching item. For
      // example, items of height 40 and 25 with Index 2 give Y = 65.
      for (int i = 0; i < Result.Index; i++) {
         Y += Result.Page[i].Height;
      }
      MyScrollDocument.VerticalValue = Y;
      // Keeps the contents tree in step with a page opened from the search results.
      MyContents.SelectPage(Result.Page);
      Tools.Track(Tools.PlatformCode + "HelpPage," + Result.Page.Text.Value);
   }
}

protected override void Dispose(bool disposing) {
   HelpImageManager.Clear();
   DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
   // Clears the shared reference only when it points at this form, which lets the next Show create
   // a new instance.
   if (MyHelp == this) {
      MyHelp = null;
   }
   base.Dispose(disposing);
}

/// <summary>
/// Only page items change the view. Folder items, and selecting the page already shown, leave the
/// scroll position untouched.
/// </summary>
private void MyContents_OnSelect(NestItem Item) {
   if (Item.Object is HelpPageData) {
      HelpPageData Page = (HelpPageData)Item.Object;
      if (MyDocumentViewer.Page != Page) {
         MyScrollDocument.HorizontalValue = 0;
         MyScrollDocument.VerticalValue = 0;
         MyDocumentViewer.Page = Page;
         MyPanelDocumentViewer.Text = Page.Text;
         Tools.Track(Tools.PlatformCode + "HelpPage," + Page.Text.Value);
      }
   }
}

/// <summary>
/// Rebuilds the title in the current language and refreshes the page texts before the viewer is
/// redrawn.
/// </summary>
private void DalreTo_OnLanguageChanged() {
   Version Version = Tools.Version;
   Text = SoftwareSettings.FullSoftwareName + " " + Version.Major + "." + Version.Minor + " " + Lang.Get("Help");
   MyData.Refresh();
   MyDocumentViewer.Refresh();
   MyDocumentViewer.Invalidate();
}

/// <summary>
/// Toolbar shortcuts get the first claim on a key, and keys they don't handle fall through to the
/// base form.
/// </summary>
protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData) {
   if (ToolBar.RunShortcut(keyData)) {
      return true;
   }
   return base.OnBaseCmdKeyPressed(keyData);
}

/// <summary>
/// Single dispatcher for toolbar, panel button and menu ids; unknown ids do nothing. Each zoom
/// command changes the zoom by 10 and rewrites the label afterwards.
/// </summary>
protected internal override void OnToolBarSelect(Object Value1, String NewId) {
   switch (NewId) {
      case "Quit":
         Close();
         break;
      case "Print":
         Print();
         break;
      case "PrintAll":
         PrintAll();
         break;
      case "ZoomPlus":
         MyDocumentViewer.Zoom += 10;
         ZoomLabel.Text = new LangText(MyDocumentViewer.Zoom + "%");
         break;
      case "ZoomMinus":
         MyDocumentViewer.Zoom -= 10;
         ZoomLabel.Text = new LangText(MyDocumentViewer.Zoom + "%");
         break;
      case "NextSearch":
         ToolBar.NextSearch();
         break;
      case "Drarevex":
         Tools.OpenWebBrowser(new System.Uri("http://www.vendor.example"));
         break;
      case "Mail":
         Tools.OpenWebBrowser(new System.Uri("mailto:info@vendor.example"));
         break;
      case "Facebook":
         Tools.OpenWebBrowser(new System.Uri("http://www.facebook.com/VendorPage"));
         break;
      case "Google+":
         Tools.OpenWebBrowser(new System.Uri("https://plus.google.com/u/0/b/PAGE_ID/PAGE_ID/posts"));
         break;
      case "Twitter":
         Tools.OpenWebBrowser(new System.Uri("https://twitter.com/#!/VendorPage"));
         break;
      case "Forum":
         Tools.OpenWebBrowser(new System.Uri("http://forum.vendor.example/"));
         break;
   }
}

/// <summary>
/// Flattens the whole help tree depth first into PrintPages, in contents order, and prints it as
/// one job whose page numbers run on across help pages.
/// </summary>
private void PrintAll() {
   PrintPages.Clear();
   for (int i = 0; i < MyData.Count; i++) {
      if (MyData[i] is HelpFolderData) {
         AddPrintFolder((HelpFolderData)MyData[i]);
      }
      else {
         PrintPages.Add((HelpPageData)MyData[i]);
      }
   }
   // The job name joins major and minor with a hyphen, so version 4.2 gives a name ending in
   // "4-2".
   RenderPrintDocument Doc = new RenderPrintDocument(this, SoftwareSettings.FullSoftwareName + " " + Tools.Version.Major + "-" + Tools.Version.Minor, new BoolDrawPage(Doc_PrintAllPage));
   Doc.Print(this);
   Doc.Dispose();
}

/// <summary>
/// Recurses into nested folders so that pages at any depth are added in tree order.
/// </summary>
private void AddPrintFolder(HelpFolderData Folder) {
   for (int i = 0; i < Folder.Count; i++) {
      if (Folder[i] is HelpFolderData) {
         AddPrintFolder((HelpFolderData)Folder[i]);
      }
      else {
         PrintPages.Add((HelpPageData)Folder[i]);
      }
   }
}

/// <summary>
/// State carried between sheet callbacks. PrintIndex is the next item within the current help page,
/// PrintDocumentIndex is that page's position in PrintPages, and PrintDocument is the page itself.
/// </summary>
private int PrintIndex;
private int PrintDocumentIndex;
private List<HelpPageData> PrintPages = new List<HelpPageData>();
private HelpPageData PrintDocument;

/// <summary>
/// Called once per printer sheet; returning true asks for another. Page 0 resets the cursor to the
/// first collected help page.
/// </summary>
private bool Doc_PrintAllPage(RenderPrintDocument Document, RenderGraphics Canvas, Rectangle Bounds, int Page) {
   if (Page == 0) {
      PrintDocument = PrintPages[0];
      PrintDocumentIndex = 0;
      PrintIndex = 0;
   }
   int Y = (int)Bounds.Top;
   while (PrintIndex < PrintDocument.Count) {
      IHelpPageItem Item = PrintDocument[PrintIndex];
      Item.Measure(Canvas, (int)Bounds.Width, 1.0f, true);
      // An item that would reach into the 24-pixel footer band moves to the next sheet, unless it
      // is the first item on the sheet. For example, with Top 50 and Bottom 1000, an item 300 high
      // at Y 700 breaks, since 1000 > 976.
      if (Y > Bounds.Top && Y + Item.PrintHeight > Bounds.Bottom - 24) {
         break;
      }
      else {
         Item.Render(Canvas, (int)Bounds.Left, Y, (int)Bounds.Width, 1.0f, false, false, true, MySearchWords);
         Y += Item.PrintHeight;
         PrintIndex++;
      }
   }

   Art.DrawTextInCenter(Canvas, Lang.Get("PageNumber", Page + 1), 16, ArtColors.InputTextBrush, new Rectangle(Bounds.Left, Bounds.Bottom - 24, Bounds.Width, 24));
   // A help page that ends on this sheet hands over to the next page, which starts on a fresh
   // sheet rather than filling the rest of this one.
   if (PrintIndex < PrintDocument.Count) {
      return true;
   }
   else {
      PrintDocumentIndex++;
      if (PrintDocumentIndex < PrintPages.Count) {
         PrintDocument = PrintPages[PrintDocumentIndex];
         PrintIndex = 0;
         return true;
      }
      else {
         return false;
      }
   }
}

/// <summary>
/// Prints the page currently in the viewer, which may be a search result page, using its text as
/// the job name.
/// </summary>
private void Print() {
   RenderPrintDocument Doc = new RenderPrintDocument(this, (String)MyDocumentViewer.Page.Text, new BoolDrawPage(Doc_PrintPage));
   Doc.Print(this);
   Doc.Dispose();
}

private bool Doc_PrintPage(RenderPrintDocument Document, RenderGraphics Canvas, Rectangle Bounds, int Page) {
   int Y = (int)Bounds.Top;
   // Only PrintIndex needs resetting, because this callback walks MyDocumentViewer.Page directly.
   if (Page == 0) {
      PrintIndex = 0;
   }
   while (PrintIndex < MyDocumentViewer.Page.Count) {
      IHelpPageItem Item = MyDocumentViewer.Page[PrintIndex];
      Item.Measure(Canvas, (int)Bounds.Width, 1.0f, true);
      if (Y > Bounds.Top && Y + Item.PrintHeight > Bounds.Bottom - 24) {
         break;
      }
      else {
         Item.Render(Canvas, (int)Bounds.Left, Y, (int)Bounds.Width, 1.0f, false, false, true, MySearchWords);
         Y += Item.PrintHeight;
         PrintIndex++;
      }
   }
   Art.DrawTextInCenter(Canvas, Lang.Get("PageNumber", Page + 1), 16, ArtColors.InputTextBrush, new Rectangle(Bounds.Left, Bounds.Bottom - 24, Bounds.Width, 24));
   return PrintIndex < MyDocumentViewer.Page.Count;
}

/// <summary>
/// The panels are sized to the inner area before the base resize runs.
/// </summary>
protected override void OnResize(EventArgs e) {
   MyPanelManager.Bounds = InnerBounds;
   base.OnResize(e);
}

/// <summary>
/// Reports no key types of its own; shortcuts reach this form through RunShortcut.
/// </summary>
public KeyControlTypes AllowedKeyTypes {
   get {
      return KeyControlTypes.None;
   }
}

/// <summary>
/// Offers the id to the viewer and then to each ancestor that implements IKeyControl, stopping at
/// the first one that handles it. Returns false if none of them does.
/// </summary>
public bool RunShortcut(String NewId) {
   RenderControl C = MyDocumentViewer;
   while (C != null) {
      if (C is IKeyControl) {
         if (((IKeyControl)C).RunShortcut(NewId)) {
            return true;
         }
      }
      C = C.Parent;
   }
   return false;
}

/// <summary>
/// Single shared instance used by Show; null until first shown and again after disposal.
/// </summary>
private static HelpForm MyHelp;
}
}
