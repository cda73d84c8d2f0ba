using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace Dratavo.Wpf.Controls
{
    /// <summary>
    /// A UserControl that notifies changes of its plain (non-dependency) properties.
    /// </summary>
    public class BaseUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Determines if the field is not equal to the value, sets the field to value and raises a notify event.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
