namespace Dratavo.Wpf.Controls
{
    /// <summary>Handler of WizardControl.PageChanged.</summary>
    public delegate void PageChangedHandler(object sender, PageChangedEventArgs e);
}
