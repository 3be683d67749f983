/*
 * Declares the enums for border styles, string-format alignment and undo kinds. It also declares
 * the IUndo interfaces for setting indexed properties, adding and removing list items, and
 * renaming folders or items. In the Controls namespace, IEditableObject is the contract for
 * supplying an editor image, name, image ratio and preview drawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Controls;

namespace ZalneMex
{
    #region ENUMS

    public enum BorderTypes
    {
        Solid, None, Dotted, Dashed,
        Single, Border, Color, Dash, Dashes, Dot, DotLine, DoubleDash, Invisible, Lines, Raised1, SpacedLine
    }

    public enum RenderSFormatTypes
    {
        Near, Center, Far
    }

    /// <summary>
    /// Nine values, from ChangeProperty at 0 through MoveFolderItem at 8; an unassigned UndoType
    /// reads as ChangeProperty.
    /// </summary>
    public enum UndoType
    {
        ChangeProperty, ChangeTwoProperties, ChangeIndexProperty, AddItem, RemoveItem, MoveItem, RenameItem, RenameFolder, MoveFolderItem
    }

    #endregion

    #region UNDO INTERFACES

    public interface IUndoIndexedProperties
    {
        /// <summary>
        /// A property is picked by its string name plus an index, so one implementer can serve
        /// several indexed properties through these two methods.
        /// </summary>
        void SetProperty(string Property, int Index, object NewItem);
        object GetProperty(string Property, int Index);
    }

    public interface IUndoItemList
    {
        void AddItem(int Index, object NewItem);
        void RemoveItem(object NewItem);

        object ParentItem { get; set; }
    }

    public interface IUndoNamedFolder
    {
        bool RenameFolder(string OldName, string NewName);
    }

    public interface IUndoNamedItem
    {
        bool RenameItem(string OldName, string NewName);
    }

    #endregion
}

namespace ZalneMex.Controls
{
    #region IEditableObject

    public interface IEditableObject
    {
        ZalneMex.Render.RenderImage GetEditorImage();
        ZalneMex.Languages.LangText GetEditorName();

        double GetEditorImageRatio();
        void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, Object State);
    }

    #endregion
}
