using System;
using System.Drawing;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    /// <summary>
    /// The branded backdrop of the start dialogs (licence,
    /// about). P.Main hands Render and MenuBounds to Art.OnDrawDialogBack and
    /// Art.OnMeasureDialogMenu. It draws the logo, the product name and version, and a dark
    /// rounded menu box (the dialogs write white text on it), and returns the content area inside
    /// that box.
    /// </summary>
    public static class DrawDialog
    {
        public static Rectangle Render(RenderEvent e, Rectangle Box)
        {
            RenderGraphics Canvas = e.Graphics;
            Canvas.Smooth();
            if (SoftwareSettings.Logo != null)
            {
                Art.DrawImageInCentre(Canvas, SoftwareSettings.Logo, new Rectangle(Box.Left + 15, Box.Top + 15, 50, 50));
            }
            Version Version = Tools.Version;
            Art.DrawTextInCenterLeft(Canvas, SoftwareSettings.FullSoftwareName, 33 * 0.95f, ArtColors.TextBrush, new Rectangle(Box.Left + 80, Box.Top + 15, Box.Width - 105, 33));
            Art.DrawTextInCenterLeft(Canvas, Version.Major + "." + Version.Minor + "." + Version.Build, 15 * 0.9f, ArtColors.TextBrush, new Rectangle(Box.Left + 80, Box.Top + 50, Box.Width - 105, 15));

            Rectangle Menu = GetMenu(Box);
            Art.FillRoundRectangle(Canvas, RenderBrush.DarkerGray, Menu);
            return MenuBounds(Box);
        }

        /// <summary>
        /// The menu box leaves room below it for a row of dialog buttons; the content sits 8
        /// pixels inside it.
        /// </summary>
        public static Rectangle MenuBounds(Rectangle Box)
        {
            Rectangle Menu = GetMenu(Box);
            return new Rectangle(Menu.Left + 8, Menu.Top + 8, Menu.Width - 16, Menu.Height - 16);
        }

        private static Rectangle GetMenu(Rectangle Box)
        {
            return new Rectangle(Box.Left + 10, Box.Top + 75, Box.Width - 20, Box.Height - 95 - Art.DialogButtonHeight);
        }
    }
}
