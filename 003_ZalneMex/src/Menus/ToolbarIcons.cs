namespace ZalneMex.Utilities
{
    #region ENUMS

    /// <summary>
    /// How toolbar buttons are drawn; MenuBar parses these names back from its menu ids.
    /// </summary>
    public enum ToolbarIcons
    {
        IconsBigText, IconsBigNoText, IconsSmallNoText
    }

    #endregion
}
