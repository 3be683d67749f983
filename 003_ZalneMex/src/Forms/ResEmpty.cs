using ZalneMex.Render;

namespace ZalneMex
{
    /// <summary>
    /// Takes no arguments and returns a dialog result, so
    /// RenderForm.TSShowDialog can hand ShowDialog to Invoke.
    /// </summary>
    public delegate DialogResult ResEmpty();
}
