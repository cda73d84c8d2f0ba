namespace Dratavo.Wpf.Controls
{
    /// <summary>Handler of WizardControl.PageChanged.</summary>
    public delegate void PagedChangedHandler(object sender, PagedChangedEventArgs e);
}
