/*
 * Finds every concrete class that implements IOverlayComponent, once, from this assembly and from
 * the assembly loaded by the name "Dratavo". It keeps one type per full name in a static set.
 * LoadComponents creates instances of types whose full name ends with a requested string, with at
 * most one instance per type full name. Dispose hands every live instance its Dispose call and
 * forgets it. Both sets are static, so every caller shares them.
 */
namespace Dratavo.Overlay
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Manages loading and unloading of components which will be active in the overlay.
    /// </summary>
    public class OverlayComponentManager
    {
        /// <summary>
        /// Comparer which compares based on the type.
        /// </summary>
        private static readonly TypeFullNameComparer comparer = new TypeFullNameComparer();

        /// <summary>
        /// Set of available component types.
        /// </summary>
        private static readonly HashSet<Type> componentTypeSet = new HashSet<Type>(comparer);

        /// <summary>
        /// Set of component instances.
        /// </summary>
        private static readonly HashSet<IOverlayComponent> componentSet = new HashSet<IOverlayComponent>(comparer);

        /// <summary>
        /// The static constructor runs once, before the first use. Errors are only logged, so the
        /// class still initializes. If the first assembly throws, the second is never parsed and
        /// the type set stays partly filled.
        /// </summary>
        static OverlayComponentManager()
        {
            try
            {
                ParseAndLoadTypes(typeof(OverlayComponentManager).Assembly);
                ParseAndLoadTypes(Assembly.Load("Dratavo"));
            }
            catch (ReflectionTypeLoadException e)
            {
                Logging.Logger.Error(e, "ReflectionTypeLoadException:", e.LoaderExceptions);
            }
            catch (Exception e)
            {
                Logging.Logger.Error(e);
            }
        }

        private static void ParseAndLoadTypes(Assembly assembly)
        {
            // IsAssignableFrom is also true for the interface itself and for abstract classes.
            // IsClass and !IsAbstract leave only types that Activator can try to construct.
            foreach (Type type in assembly.GetTypes().Where(
                (t) =>
                    typeof(IOverlayComponent).IsAssignableFrom(t) && !t.IsAbstract &&
                    t.IsClass))
            {
                // Duplicates are found by full name, so when both assemblies define the same full
                // name, the one parsed first is kept. Single fetches that stored type for the
                // warning.
                if (componentTypeSet.Contains(type))
                {
                    Logging.Logger.Warn(
                        "A component with the same type has already been loaded, skipping ( " + type + " != " +
                        componentTypeSet.Single((t) => componentTypeSet.Comparer.Equals(t, type)) + " )");
                }
                else
                {
                    componentTypeSet.Add(type);
                }
            }


            Logging.Logger.Debug("componentTypeSet", componentTypeSet);
        }

        /// <summary>
        /// Loads components from the given comma separated assembly qualified list.
        /// (e.g. "FlareProof.FlareProofComponent,TwitchTV.TwitchComponent,")
        /// </summary>
        /// <param name="components">An array of components.</param>
        public static void LoadComponents(params string[] components)
        {
            foreach (string component in components)
            {
                try
                {
                    // This is a suffix match, so "TwitchComponent" matches
                    // "TwitchTV.TwitchComponent" and also any other name ending in that text. If
                    // several match, the set's enumeration order decides which one is taken. An
                    // empty string matches every name. A null entry makes EndsWith throw, and the
                    // catch below logs it.
                    IOverlayComponent existing = componentSet.FirstOrDefault((c) => c.GetType().FullName.EndsWith(component));
                    if (existing != null)
                    {
                        Logging.Logger.Warn(component + " is already loaded. ( " + existing);
                        continue;
                    }

                    // The same suffix rule picks the type, so an ambiguous suffix can instantiate
                    // a component other than the one intended.
                    Type type = componentTypeSet.FirstOrDefault((t) => t.FullName.EndsWith(component));
                    if (type == null)
                    {
                        Logging.Logger.Warn(component + " is unavailable.");
                        continue;
                    }

                    // Activator needs a public parameterless constructor. The set's comparer makes
                    // a second instance of the same type full name a no-op.
                    componentSet.Add((IOverlayComponent)Activator.CreateInstance(type));
                }
                catch (Exception e)
                {
                    Logging.Logger.Error(e, "OverlayComponent cannot be loaded: " + component);
                }
            }
        }

        /// <summary>
        /// Calls the Dispose() method of all loaded components and removes them.
        /// </summary>
        public static void Dispose()
        {
            // Taking a copy and clearing it first lets the set be empty even if some Dispose call
            // throws. It also lets components be loaded again afterwards.
            IOverlayComponent[] disposeComponentList = componentSet.ToArray();
            componentSet.Clear();
            foreach (IOverlayComponent dispose in disposeComponentList)
            {
                try
                {
                    dispose.Dispose();
                }
                catch (Exception e)
                {
                    Logging.Logger.Warn(e, "OverlayComponent could not be disposed: " + dispose.GetType().Name);
                }
            }
        }

        /// <summary>
        /// Compares types based on their full name.
        /// </summary>
        private class TypeFullNameComparer : IEqualityComparer<Type>, IEqualityComparer<object>
        {
            /// <summary>
            /// Types with the same FullName from different assemblies count as equal.
            /// </summary>
            bool IEqualityComparer<Type>.Equals(Type x, Type y)
            {
                return x.FullName.Equals(y.FullName);
            }

            int IEqualityComparer<Type>.GetHashCode(Type obj)
            {
                return obj.FullName.GetHashCode();
            }

            /// <summary>
            /// Instances are compared by their runtime types, so componentSet keeps one instance
            /// per type full name.
            /// </summary>
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ((IEqualityComparer<Type>)this).Equals(x.GetType(), y.GetType());
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                return ((IEqualityComparer<Type>)this).GetHashCode(obj.GetType());
            }
        }
    }
}
