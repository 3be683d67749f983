/*
 * Draws a property-list heading: an optional image on the left, the bold localized name in the
 * upper band and an optional Id on a smaller line below. It has no child controls. It follows
 * language changes by refreshing the name, and interface-size changes by resetting its height to
 * Art.PropertyTitleHeight.
 */
namespace ZalneMex.Controls {
  #region Using directives

  using System.Drawing;
  using ZalneMex.Languages;
  using ZalneMex.Render;
  using ZalneMex.Utilities;

  #endregion

  //##########################################################################################

  public class PropertyTitle : RenderControl {
    private RenderImage MyImage;
    private LangText MyName = new LangText();
    private string MyId;

    //##########################################################################################

    public PropertyTitle() {
      Height = Art.PropertyTitleHeight;
      DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
      Art.OnInterfaceSizeChanged += new VEmpty(this.Art_OnInterfaceSizeChanged);
    }

    //##########################################################################################

    private void Art_OnInterfaceSizeChanged() {
      Height = Art.PropertyTitleHeight;
    }

    //##########################################################################################

    private void DalreTo_OnLanguageChanged() {
      MyName.Refresh();
      Invalidate();
    }

    //##########################################################################################

    public LangText Name { get { return MyName; } set { MyName = value; } }

    //##########################################################################################

    public string Id { get { return MyId; } set { MyId = value; } }

    //##########################################################################################

    public RenderImage Image { get { return MyImage; } set { MyImage = value; } }

    //##########################################################################################

    public override void OnRender(RenderEvent e) {
      // Setting Name, Id or Image does not invalidate; each render reads their current values.
      e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new Rectangle(0, 0, Width, Height));
      int TextHeight = (int) Art.TextHeight;
      // The name band is the height left above one text line, and the image square is that band
      // capped at 32. Example: Height 50 and TextHeight 16 give a 34-pixel band and a 32-pixel
      // image.
      int ImageHeight = Height - TextHeight;
      if (ImageHeight > 32) ImageHeight = 32;

      if (Image != null) {
        // The image sits at x Art.Gap, y 2, and the name and Id are shifted right by the image
        // size so that they start past it.
        Art.DrawImageInCentre(e.Graphics, Image, new Rectangle(Art.Gap, 2, ImageHeight, ImageHeight));
        Art.DrawBoldTextInCenterLeft(e.Graphics, (string) Name, Height - TextHeight, ArtColors.TextBrush, new Rectangle(ImageHeight + 2 + Art.Gap, 0, Width - ImageHeight - 4 - Art.Gap, Height - TextHeight));
        if (string.IsNullOrEmpty(Id) == false)
          Art.DrawTextInCenterLeft(e.Graphics, Id, TextHeight, ArtColors.CurrentGUI.GetBrush(100), new Rectangle(ImageHeight + 2, Height - TextHeight, Width - ImageHeight - 4 - Art.Gap, (int)TextHeight));
      } else {
        // Without an image, both lines start at 2 + Art.Gap and use the full width.
        Art.DrawBoldTextInCenterLeft(e.Graphics, (string) Name, Height - TextHeight, ArtColors.TextBrush, new Rectangle(2 + Art.Gap, 0, Width - 4 - Art.Gap, Height - TextHeight));
        if (string.IsNullOrEmpty(Id) == false)
          Art.DrawTextInCenterLeft(e.Graphics, Id, TextHeight, ArtColors.CurrentGUI.GetBrush(100), new Rectangle(2 + Art.Gap, Height - TextHeight, Width - 4 - Art.Gap, (int) TextHeight));
      }
    }
  }
}
