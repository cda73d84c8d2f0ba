/*
 * Holds a new name together with the object it is meant for.
 */
namespace Dratavo.Wpf.Controls {
    public class RenameArgs {
        public string NewName { get; set; }
        public object Contact { get; set; }
    }
}
