using System;
using System.Windows.Forms;
using ZalneMex;

namespace ZalneMex.Render
{
    /// <summary>Drag event arguments</summary>
    public class RenderDragEvent
    {
        /// <summary>
        /// The wrapped arguments belong to the event in progress, so reads and effect changes only
        /// matter while that event is being handled.
        /// </summary>
        DragEventArgs MyDrag;
        /// <summary>Create a new object</summary>
        /// <param name="NewDrag">Drag event arguments</param>
        public RenderDragEvent(DragEventArgs NewDrag) { MyDrag = NewDrag; }
        /// <summary>Get the formats</summary>
        /// <returns>The formats</returns>
        public string[] GetFormats() { return MyDrag.Data.GetFormats(); }
        /// <summary>Get data of the described format</summary>
        /// <param name="Format">Format to get</param>
        /// <returns>Object that was retrieved</returns>
        public object GetData(string Format) { return MyDrag.Data.GetData(Format); }
        /// <summary>Drop effect</summary>
        public DragDropEffects Effect { get { return (DragDropEffects)MyDrag.Effect; } set { MyDrag.Effect = (System.Windows.Forms.DragDropEffects)value; } }
        /// <summary>X</summary>
        public int X { get { return MyDrag.X; } }
        /// <summary>Y</summary>
        public int Y { get { return MyDrag.Y; } }
    }

    /// <summary>Folder browse dialog</summary>
    public class FolderBrowserDialog
    {
        System.Windows.Forms.FolderBrowserDialog MyDialog = new System.Windows.Forms.FolderBrowserDialog();
        /// <summary>Dialog description</summary>
        public string Description { get { return MyDialog.Description; } set { MyDialog.Description = value; } }
        /// <summary>Selected path to the folder</summary>
        public string SelectedPath { get { return MyDialog.SelectedPath; } set { MyDialog.SelectedPath = value; } }
        /// <summary>Show the browse dialog</summary>
        /// <param name="NewForm">Calling form</param>
        /// <returns>Result of the dialog</returns>
        public DialogResult ShowDialog(RenderForm NewForm)
        {
            // The calling form becomes the dialog owner, so the dialog stays above it and blocks
            // it until closed.
            return (DialogResult)MyDialog.ShowDialog(NewForm);
        }
    }

    /// <summary>Save file dialog</summary>
    public class SaveFileDialog
    {
        /// <summary>
        /// One Windows Forms dialog is kept for the life of this object, so its settings stay the
        /// same between calls to ShowDialog.
        /// </summary>
        System.Windows.Forms.SaveFileDialog MyDialog = new System.Windows.Forms.SaveFileDialog();
        /// <summary>Default extension of the file</summary>
        public string DefaultExt { get { return MyDialog.DefaultExt; } set { MyDialog.DefaultExt = value; } }
        /// <summary>Selected filename</summary>
        public string FileName { get { return MyDialog.FileName; } set { MyDialog.FileName = value; } }
        /// <summary>Initial directory</summary>
        public string InitialDirectory { get { return MyDialog.InitialDirectory; } set { MyDialog.InitialDirectory = value; } }
        /// <summary>Filter</summary>
        public string Filter { get { return MyDialog.Filter; } set { MyDialog.Filter = value; } }
        /// <summary>Filter index</summary>
        public int FilterIndex { get { return MyDialog.FilterIndex; } set { MyDialog.FilterIndex = value; } }
        /// <summary>Show the dialog</summary>
        /// <param name="NewForm">Calling form</param>
        /// <returns>Result of the dialog</returns>
        public DialogResult ShowDialog(RenderForm NewForm)
        {
            // The Windows Forms result is cast to this library's DialogResult, which relies on
            // both enums having the same numbers.
            return (DialogResult)MyDialog.ShowDialog(NewForm);
        }
    }

    /// <summary>Open file dialog</summary>
    public class OpenFileDialog
    {
        System.Windows.Forms.OpenFileDialog MyDialog = new System.Windows.Forms.OpenFileDialog();
        /// <summary>Initial directory</summary>
        public string InitialDirectory { get { return MyDialog.InitialDirectory; } set { MyDialog.InitialDirectory = value; } }
        /// <summary>Default extension</summary>
        public string DefaultExt { get { return MyDialog.DefaultExt; } set { MyDialog.DefaultExt = value; } }
        /// <summary>Selected filename</summary>
        public string FileName { get { return MyDialog.FileName; } set { MyDialog.FileName = value; } }
        /// <summary>Selected filenames</summary>
        public string[] FileNames { get { return MyDialog.FileNames; } }                    
        /// <summary>Multi-select</summary>
        public bool Multiselect { get { return MyDialog.Multiselect; } set { MyDialog.Multiselect = value; } }
        /// <summary>Filter</summary>
        public string Filter { get { return MyDialog.Filter; } set { MyDialog.Filter = value; } }
        /// <summary>Show the dialog</summary>
        /// <param name="NewForm">Calling form</param>
        /// <returns>Result of the dialog</returns>
        public DialogResult ShowDialog(RenderForm NewForm)
        {
            // FileNames is only filled after the dialog returns; with Multiselect off it holds at
            // most one name.
            return (DialogResult)MyDialog.ShowDialog(NewForm);
        }
    }
}
