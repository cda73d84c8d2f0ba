namespace Dratavo.Wpf.Controls {
    /// <summary>Where FeaturePanel pins its background image; None centres it.</summary>
    public enum ImageAlign {
        None,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
