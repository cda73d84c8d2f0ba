/*
 * Content control that switches its Content among the views declared in Views, found by integer
 * key. Each view's element is built with its type's parameterless constructor and, when
 * IsCachingEnabled is on, kept per key and reused. NavigateTo pushes the current key onto a back
 * stack (going home clears it) and NavigateBack pops it. Both go through Navigate, which resolves
 * the element via TryGetContent and, on success, updates VisibleContentKey and then ChangeContent.
 * ChangeContent sets Content and notifies the callback, OnContentChanged and ContentChanged in
 * that order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Dratavo.Common.Extensions;
using Dratavo.Logging;

namespace Dratavo.Wpf.Controls
{
    [ContentProperty("Views")]
    public class NavigationContentControl : ContentControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised for the plain CLR properties VisibleContentKey and IsCachingEnabled; the
        /// dependency properties use WPF's own change notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires when the content changes 
        /// (But not when the page navigates to the already set content).
        /// </summary>
        public event EventHandler<NavigationContentChangedEventArgs> ContentChanged;

        /// <summary>
        /// Back history of keys; the top is the key NavigateBack returns to.
        /// </summary>
        private readonly Stack<int> _navigationStack = new Stack<int>();
        /// <summary>
        /// Element instances per key, filled only while IsCachingEnabled is true. Entries are added
        /// or replaced; none of the code here removes them.
        /// </summary>
        private readonly ConcurrentDictionary<int, FrameworkElement> _controlCache = new ConcurrentDictionary<int, FrameworkElement>();

        /// <summary>
        /// Default home key is 0; navigating to the home key clears the back stack.
        /// </summary>
        public static readonly DependencyProperty HomeViewKeyProperty =
            DependencyProperty.Register("HomeViewKey", typeof(int), typeof(NavigationContentControl), new PropertyMetadata(0));

        public int HomeViewKey
        {
            get { return (int)GetValue(HomeViewKeyProperty); }
            set { SetValue(HomeViewKeyProperty, value); }
        }

        /// <summary>
        /// -1 marks that nothing has been shown yet. NavigateTo never pushes it onto the history.
        /// </summary>
        private int _visibleContentKey = -1;
        public int VisibleContentKey
        {
            get { return _visibleContentKey; }
            private set { SetField(ref _visibleContentKey, value, "VisibleContentKey"); }
        }

        /// <summary>
        /// Returns false and raises nothing when the default comparer finds the values equal.
        /// Otherwise it assigns the field and then raises one PropertyChanged per name given.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, params string[] propertyNames)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            foreach (var name in propertyNames)
            {
                OnPropertyChanged(name);
            }
            return true;
        }
        /// <summary>
        /// Raised when the value of a property in the inheriting class changes.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a handler removed between the null check and
            // the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private bool _isCachingEnabled;
        /// <summary>
        /// Read on each TryGetContent, so toggling it affects only later navigations.
        /// </summary>
        public bool IsCachingEnabled
        {
            get { return _isCachingEnabled; }
            set { SetField(ref _isCachingEnabled, value, "IsCachingEnabled"); }
        }

        public static readonly DependencyProperty ViewsProperty;
        /// <summary>
        /// Only this class can set Views through the key; outside code sees the read-only property.
        /// </summary>
        private static readonly DependencyPropertyKey _viewsPropertyKey;

        static NavigationContentControl()
        {
            _viewsPropertyKey = DependencyProperty.RegisterReadOnly("Views", typeof(Collection<NavigationView>),
                typeof(NavigationContentControl), new FrameworkPropertyMetadata(null));
            ViewsProperty = _viewsPropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Each instance creates its own collection, so views declared in XAML for one control are
        /// not shared with another. Setting DataContext to itself lets the control's own template
        /// bind to its properties.
        /// </summary>
        public NavigationContentControl()
        {
            var views = new ObservableCollection<NavigationView>();
            SetValue(_viewsPropertyKey, views);
            DataContext = this;
        }

        public Collection<NavigationView> Views
        {
            get { return (Collection<NavigationView>)GetValue(ViewsProperty); }
        }


        public FrameworkElement VisibleContent
        {
            get { return Content as FrameworkElement; }
        }

        /// <summary>
        /// Before the first navigation VisibleContentKey is -1, so this is false unless HomeViewKey
        /// is also -1.
        /// </summary>
        public bool IsHome
        {
            get { return VisibleContentKey == HomeViewKey; }
        }

        /// <summary>
        /// Navigates to the content specified by HomeViewKey.
        /// This also clears the navigation stack
        /// </summary>
        /// <param name="successCallback">The success callback</param>
        public void NavigateHome(Action<int, FrameworkElement> successCallback = null)
        {
            // Goes through NavigateTo, so the home-key branch there clears the back stack.
            NavigateTo(HomeViewKey, successCallback);
        }
        /// <summary>
        /// Navigates to the content specified by the key
        /// </summary>
        /// <param name="value">The navigation view key value</param>
        /// <param name="successCallback">
        /// An optional callback when the content has successfully
        /// been fetched from the re
        /// </param>
        public void NavigateTo(int value, Action<int, FrameworkElement> successCallback = null)
        {
            // Navigating to the visible key does nothing: no history change, callback or event.
            if (VisibleContentKey == value)
                return;

            // With home 0 and key 2 visible, NavigateTo(5) pushes 2. If 5 then resolves, 5 is
            // shown and the stack is [2]. If it does not resolve, the check below pops 2 again.
            // The pop uses the same conditions as the push, so it removes only an entry this call
            // added.
            if (value == HomeViewKey)
            {
                _navigationStack.Clear();
            }
            else if (VisibleContentKey != -1)
            {
                _navigationStack.Push(VisibleContentKey);
            }

            // No content for the key: the key stays, and so does the history.
            if (!SetCurrentVisibleContent(value, successCallback) && value != HomeViewKey && VisibleContentKey != -1)
                _navigationStack.Pop();
        }
        /// <summary>
        /// Navigates back through the navigation stack. 
        /// </summary>
        /// <param name="successCallback">
        /// An optional callback when the content has successfully
        /// been fetched from the re
        /// </param>
        public void NavigateBack(Action<int, FrameworkElement> successCallback = null)
        {
            // An empty stack makes this a no-op.
            if (!_navigationStack.Any())
                return;

            // The popped key is not pushed anywhere. If it cannot be resolved, the current view
            // stays and that history entry is gone.
            var popped = _navigationStack.Pop();
            SetCurrentVisibleContent(popped, successCallback);
        }

        private bool SetCurrentVisibleContent(int key, Action<int, FrameworkElement> successCallback)
        {
            // The old key is captured before Navigate overwrites VisibleContentKey, so the event
            // args can report both keys.
            var oldKey = VisibleContentKey;
            return Navigate(key, oldKey, successCallback);
        }
        private bool Navigate(int key, int oldKey, Action<int, FrameworkElement> successCallback)
        {
            // Null covers every failure case of TryGetContent, each already logged there.
            var content = TryGetContent(key);

            if (content == null)
                return false;

            // The key is updated before Content, so its PropertyChanged fires first and
            // ChangeContent reads the new key.
            VisibleContentKey = key;
            ChangeContent(content, oldKey, successCallback);
            return true;
        }

        private FrameworkElement TryGetContent(int key)
        {
            if (Views == null)
                return null;

            // If several views share a key, the last one declared wins.
            var view = Views.LastOrDefault(t => t.KeyValue == key);
            if (view == null)
            {
                Logger.Error(this.GetType().Name + " cannot navigate to " + typeof(NavigationView).Name
                    + " key '" + key + "', because it was not mapped.");
                return null;
            }

            // Type defaults to null; the coercion on NavigationView rejects only explicit
            // assignments, so an unset Type arrives here as null.
            if (view.Type == null)
            {
                Logger.Error(this.GetType().Name + " cannot navigate to " + typeof(NavigationView).Name
                    + " '" + key + "', because it was null.");
                return null;
            }
            try
            {
                FrameworkElement control;
                // A cached instance is returned as is; it is not rebuilt, so any state it holds
                // carries over between visits.
                if (IsCachingEnabled && _controlCache.TryGetValue(key, out control))
                {
                    return control;
                }

                // Activator.CreateInstance needs a public parameterless constructor. Any exception
                // it throws, including one from the constructor itself, is caught below and yields
                // null.
                control = Activator.CreateInstance(view.Type) as FrameworkElement;

                // The "as" cast yields null when the created object is not a FrameworkElement.
                if (control == null)
                {
                    Logger.Error(this.GetType().Name + " cannot navigate to " + typeof(NavigationView).Name
                        + " type '" + view.Type.FullName + "', because it was not a subtype of FrameworkElement.");
                    return null;
                }

                if (IsCachingEnabled)
                {
                    // The indexer adds a new entry or replaces an existing one.
                    _controlCache[key] = control;
                }
                return control;
            }
            catch (Exception ex)
            {
                Logger.Error(this.GetType().Name + " cannot navigate to " + typeof(NavigationView).Name
                    + " type '" + view.Type.FullName + "', because it did not have a default constructor.", ex);
                return null;
            }
        }

        /// <summary>
        /// The order is content, then callback, then the virtual hook, then the event. Each of them
        /// sees Content already replaced and VisibleContentKey already updated.
        /// </summary>
        private void ChangeContent(FrameworkElement content, int oldKey, Action<int, FrameworkElement> successCallback)
        {
            // Save the old content (for the OnContentChanged and the ContentChanged events).
            var oldContent = VisibleContent;

            // Set the new content.
            Content = content;

            // Create the event args
            var e = new NavigationContentChangedEventArgs(oldKey, oldContent, VisibleContentKey, VisibleContent);

            // Call the callback.
            if (successCallback != null)
                Invoke(successCallback, e);


            // Call the virtual method.
            OnContentChanged(oldContent, e);

            // Raise the event.
            RaiseContentChanged(e);
        }

        /// <summary>
        /// Empty hook for subclasses; it runs after the success callback and before ContentChanged
        /// is raised.
        /// </summary>
        protected virtual void OnContentChanged(FrameworkElement oldContent, NavigationContentChangedEventArgs e)
        {
        }

        /// <summary>
        /// An exception from the callback is logged and swallowed, so OnContentChanged and
        /// ContentChanged still run.
        /// </summary>
        private static void Invoke(Action<int, FrameworkElement> successCallback, NavigationContentChangedEventArgs e)
        {
            try
            {
                successCallback(e.NewKey, e.NewContent);
            }
            catch (Exception err)
            {
                Logger.Error(err);
            }
        }

        /// <summary>
        /// Handler exceptions are not caught here; they propagate to whoever called the navigation
        /// method.
        /// </summary>
        protected virtual void RaiseContentChanged(NavigationContentChangedEventArgs e)
        {
            var handler = ContentChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// With caching on, this returns the first cached instance of T in the dictionary's
        /// enumeration order, even if it is not visible. With caching off, only the current Content
        /// is checked; the result is null if it is not a T.
        /// </summary>
        public T GetView<T>() where T : FrameworkElement
        {
            if (_isCachingEnabled)
            {
                return _controlCache.Values.OfType<T>().FirstOrDefault();
            }
            return (Content as T);
        }
    }
}
