using ZalneMex.Render;

namespace ZalneMex
{
    /// <summary>
    /// Stands in for the missing ResEmpty delegate: no arguments, returns a dialog result, so
    /// RenderForm.TSShowDialog can hand ShowDialog to Invoke.
    /// </summary>
    public delegate DialogResult ResEmpty();
}
