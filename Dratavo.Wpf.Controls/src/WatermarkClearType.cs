namespace Dratavo.Wpf.Controls
{
    /// <summary>When a TextBoxEx template hides the watermark.</summary>
    public enum WatermarkClearType
    {
        OnFocus
    }
}
