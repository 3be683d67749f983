/*
 * Declares the help contracts: IHelpItem covers entries with folder and new flags, an icon, text
 * and version. IHelpPage is a counted, indexed list of IHelpPageItem. IHelpPageItem covers blocks
 * that measure, render, search and handle clicks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZalneMex.Forms;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Help;

namespace ZalneMex.Help
{
    #region ENTRIES

    internal interface IHelpItem
    {
        void Refresh();

        bool Folder { get; }
        bool ContainsNew { get; }
        string Icon { get; }
        LangText Text { get; set; }
        Version Version { get; }
    }

    internal interface IHelpPage
    {
        int Count { get; }
        IHelpPageItem this[int Index] { get; }
        LangText Text { get; set; }
    }

    internal enum ClickableTypes { None, Text, Button, Grid }
    internal interface IHelpPageItem
    {
        /// <summary>
        /// Measure receives the same canvas, width, scale and print flag that Render does. Height
        /// and PrintHeight are read-only, leaving their values to each implementer.
        /// </summary>
        void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print);
        void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search);
        void Refresh();
        bool Contains(List<string> Words);

        string BasicText { get; }
        void Click(RenderControl Parent, Point P);

        Version Version { get; }
        Version MaxVersion { get; }

        int Height { get; }
        int PrintHeight { get; }

        ClickableTypes Clickable { get; }

        /// <summary>
        /// Fills a dictionary passed in by the caller rather than returning a new one.
        /// </summary>
        void GetSearchWords(Dictionary<string, int> NewWords);
    }

    #endregion
}
