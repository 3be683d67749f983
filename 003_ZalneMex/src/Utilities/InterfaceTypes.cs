namespace ZalneMex.Utilities
{
    /// <summary>
    /// Colour theme of ArtColors; parsed by name, ignoring case.
    /// </summary>
    public enum Interfaces
    {
        Light, Dark
    }

    /// <summary>
    /// How long ImageCache keeps a downloaded image: Temp entries go on ClearTemp.
    /// </summary>
    public enum CacheTypes
    {
        Temp, Forever, ClipArt
    }
}
