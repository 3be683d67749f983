namespace ZalneMex.Utilities
{
    /// <summary>
    /// How a background or preview image is placed, as drawn by Art.DrawBackImageScale. The
    /// scenes use the first group, the HTML export and the video items the second. Saved by name.
    /// </summary>
    public enum BackImageScale
    {
        TopLeft, Stretch, Tile, TileHorizontal, TileVertical,
        Fit, FitTop, FitTopRight, FitRight, FitBottomRight, FitBottom, FitBottomLeft, FitLeft, FitCenter,
        AlwaysFit, AlwaysFitTopLeft, AlwaysFitTop, AlwaysFitTopRight, AlwaysFitRight, AlwaysFitBottomRight,
        AlwaysFitBottom, AlwaysFitBottomLeft, AlwaysFitLeft, AlwaysFitCenter,
        AlwaysFull, AlwaysFullTop, AlwaysFullTopRight, AlwaysFullRight, AlwaysFullBottomRight,
        AlwaysFullBottom, AlwaysFullBottomLeft, AlwaysFullLeft, AlwaysFullCenter,
        Actual, ActualSize, ActualTopLeft, ActualCentered, ActualFloat, ActualScaled,
        StretchFill, PreserveAspectFit, PreserveAspectCrop, PreserveAspectWidest, PreserveAspectCentered,
        PreserveAspectTall, PreserveAspectTallCentered, PreserveAspectWide, PreserveAspectWideBottomCentered,
        PreserveAspectWideBottom, PreserveAspectWideCentered, PreserveAspectCenter, PreserveAspectTopCenter,
        PreserveAspectCenterRight, PreserveAspectCenterTopRight, PreserveAspectCenterTopCenter,
        PreserveAspectBottomCenter, PreserveAspectBottom, PreserveAspectCenterLeft,
        AlignBottom, AlignLeft, AlignBottomLeft, AlignBottomRight, AlignCenter, AlignTop,
        Repeat, Repeat_Horizontal, Repeat_Vertical, Crop, ScaleToFitSameRatio, Hien
    }
}
