/*
 * A TextBox whose focus handling cannot throw. Any exception from the base focus logic is caught
 * and the event marked handled. Reflection then reaches the private text editor and its selection
 * and asks them to redraw the caret and highlight. A failure at any step of that recovery is
 * swallowed as well.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Dratavo.Wpf.Controls
{
    public class SafeTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            try
            {
                base.OnGotKeyboardFocus(e);
            }
            catch
            {
                try
                {
                    e.Handled = true;
                    // Reads the private _textEditor field of TextBoxBase and then its _selection
                    // field; if either member is absent, the lookup throws and falls into the
                    // empty inner catch.
                    object textEditor = typeof(TextBoxBase).InvokeMember("_textEditor",
                        BindingFlags.GetField | BindingFlags.NonPublic |
                        BindingFlags.Instance, null, this, null);
                    object selection = textEditor.GetType().InvokeMember("_selection",
                        BindingFlags.GetField | BindingFlags.NonPublic |
                        BindingFlags.Instance, null, textEditor, null);
                    // Resolves the internal ITextSelection interface from its assembly-qualified
                    // name; if the type cannot be found, it returns without redrawing.
                    var type =
                        Type.GetType(
                            "System.Windows.Documents.ITextSelection, PresentationFramework, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                    if (type == null)
                    {
                        return;
                    }
                    // Runs the caret refresh first and the combined caret and highlight update
                    // second, both called through the interface type on the selection object.
                    type.InvokeMember("RefreshCaret", BindingFlags.InvokeMethod |
                                                      BindingFlags.Public | BindingFlags.Instance,
                        null, selection, null);
                    type.InvokeMember("UpdateCaretAndHighlight", BindingFlags.InvokeMethod |
                                                                 BindingFlags.Public | BindingFlags.Instance, null, selection,
                        null);
                }
                catch
                {
                }
            }
        }
    }
}
