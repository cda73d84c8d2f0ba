/*
 * Attaches a list of rules to a FrameworkElement that swap the binding on a target property to
 * suit the runtime type of a trigger value, which is either the DataContext itself or one of its
 * properties. Setting the list makes the shared Instance listen, through weak event managers, for
 * the element's DataContext changes and for the named property changes on the data object, and
 * records the element in Elements under that object. UpdateBindings reads each trigger value and
 * sets the entry whose Type equals the value's type, uses the null-Type entry for null, or clears
 * the binding. A property-change notice looks up the elements recorded for its sender and reruns
 * UpdateBindings on each, while a DataContext change reruns the whole subscription step.
 * Exceptions are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace Dratavo.Wpf.Controls {
    public class DynamicBindingProvider : DependencyObject, IWeakEventListener {
        private static DynamicBindingProvider _instance;

        public static DynamicBindingProvider Instance {
            get {
                // Created on first access and shared by every element, so Elements holds the
                // registrations of all of them.
                return _instance ?? (_instance = new DynamicBindingProvider());
            }
        }

        /// <summary>
        /// The table holds its data-object keys weakly and each value reaches its elements through
        /// WeakReference, so this map keeps neither side alive; ReceiveWeakEvent reads it to learn
        /// which elements a property change concerns.
        /// </summary>
        public ConditionalWeakTable<INotifyPropertyChanged, List<WeakReference>> Elements { get; set; }

        #region DynamicBindingsProperty attachment

        public static readonly DependencyProperty DynamicBindingsProperty =
            DependencyProperty.RegisterAttached("DynamicBindings", typeof(DynamicBindingInfoCollection), typeof(DynamicBindingProvider), new PropertyMetadata(null, OnDynamicBindingsChanged));

        public static DynamicBindingInfoCollection GetDynamicBindings(DependencyObject obj) {
            return (DynamicBindingInfoCollection)obj.GetValue(DynamicBindingsProperty);
        }

        public static void SetDynamicBindings(DependencyObject obj, DynamicBindingInfoCollection value) {
            obj.SetValue(DynamicBindingsProperty, value);
        }

        private static void OnDynamicBindingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            try {
                var element = d as FrameworkElement;
                var value = e.NewValue as DynamicBindingInfoCollection;
                if (element != null && value != null) {
                    // Only a first assignment adds the DataContext listener; OnTargetChanged
                    // passes the current list as both old and new value, so rerunning this method
                    // after a DataContext change adds no second listener.
                    if (e.OldValue == null)
                        DataContextChangedEventManager.AddListener(element, Instance);
                    foreach (var bindingInfo in value) {
                        // A "DataContext" trigger needs no property subscription, because the
                        // DataContext listener already covers changes to it.
                        if (bindingInfo.TriggerPath != "DataContext") {
                            // A data object without INotifyPropertyChanged gets no subscription,
                            // so its property triggers are read only when this method runs
                            // UpdateBindings.
                            var source = element.DataContext as INotifyPropertyChanged;
                            if (source != null) {
                                PropertyChangedEventManager.AddListener(source, Instance, bindingInfo.TriggerPath);

                                var subscribedElements = Instance.Elements.GetOrCreateValue(source);
                                // Dead references are dropped before the check, and the Any test
                                // keeps one entry per element even when several triggers name the
                                // same source.
                                subscribedElements.RemoveAll(item => !item.IsAlive);
                                if (!subscribedElements.Any(item => item.Target == element))
                                    subscribedElements.Add(new WeakReference(element));
                            }
                        }
                    }
                    UpdateBindings(element);
                }
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }
        #endregion

        public DynamicBindingProvider() {
            Elements = new ConditionalWeakTable<INotifyPropertyChanged, List<WeakReference>>();
        }

        protected static void OnTargetChanged(object sender, DependencyPropertyChangedEventArgs e) {
            try {
                var element = sender as FrameworkElement;
                if (element == null)
                    return;
                // The new data object gets the property-change subscriptions too (UpdateBindings runs there).
                var bindings = GetDynamicBindings(element);
                OnDynamicBindingsChanged(element, new DependencyPropertyChangedEventArgs(DynamicBindingsProperty, bindings, bindings));
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }

        private static void UpdateBindings(FrameworkElement f) {
            try {
                var bindings = GetDynamicBindings(f);
                if (bindings == null)
                    return;

                foreach (var binding in bindings) {
                    // The trigger value is the DataContext, or a public property read by
                    // reflection; if GetProperty finds no such property, the exception ends the
                    // loop and the catch below logs it.
                    var newValue = binding.TriggerPath == "DataContext" ? f.DataContext : f.DataContext == null ? null : f.DataContext.GetType().GetProperty(binding.TriggerPath).GetValue(f.DataContext, null);

                    var property = DependencyPropertyDescriptor.FromName(binding.TargetProperty, f.GetType(), f.GetType());
                    if (newValue == null) {
                        // An entry whose Type is null gives the binding used while the trigger
                        // value is null; with no such entry the target's binding is cleared.
                        var nullType = binding.Bindings.Where(item => item.Type == null).FirstOrDefault();
                        if (nullType == null)
                            BindingOperations.ClearBinding(f, property.DependencyProperty);
                        else
                            BindingOperations.SetBinding(f, property.DependencyProperty, nullType.Binding);
                        continue;
                    }

                    // Matching compares exact runtime types, so an entry for a base class does not
                    // apply to a derived instance; the first match in list order wins.
                    var selector = binding.Bindings.Where(item => item.Type == newValue.GetType()).FirstOrDefault();
                    if (selector == null)
                        BindingOperations.ClearBinding(f, property.DependencyProperty);
                    else
                        BindingOperations.SetBinding(f, property.DependencyProperty, selector.Binding);
                }
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            try {
                if (managerType == typeof(DataContextChangedEventManager)) {
                    // Only a DependencyPropertyChangedEventArgsWrapper is accepted; any other
                    // argument type returns false as not handled.
                    var value = e as DependencyPropertyChangedEventArgsWrapper;
                    if (value == null)
                        return false;
                    OnTargetChanged(sender, value.Args);
                    return true;
                }
                if (managerType == typeof(PropertyChangedEventManager)) {
                    var value = e as PropertyChangedEventArgs;
                    if (value == null)
                        return false;
                    var source = sender as INotifyPropertyChanged;
                    if (source == null)
                        return false;
                    // GetOrCreateValue gives an empty list for a source that was never recorded;
                    // live elements are gathered now, and the action passed to
                    // AppHelper.BeginInvoke refreshes each one through UpdateBindings.
                    var fes = Elements.GetOrCreateValue(source).Select(item => item.Target as FrameworkElement).Where(item => item != null).ToList();
                    Dratavo.Common.AppHelper.BeginInvoke(() => {
                        fes.ForEach(UpdateBindings);
                    });
                    return true;
                }
                // Events from any other manager are reported as not handled.
                return false;
            }
            catch (Exception ex) {
                Dratavo.Logging.Logger.Error(ex);
                return false;
            }
        }
    }
}
