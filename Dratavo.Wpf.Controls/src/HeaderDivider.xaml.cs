/*
 * User control that loads its XAML markup and binds it to its own instance by becoming its own
 * data context.
 */
using System.Windows.Controls;

namespace Dratavo.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for HeaderDivider.xaml
    /// </summary>
    public partial class HeaderDivider : UserControl
    {
        public HeaderDivider()
        {
            InitializeComponent();
            DataContext = this;
        }
    }
}
