/*
 * During Awake, collects every active FrameworkRoot under the scene's root objects and orders them
 * so each comes after the roots named in its DependsOn attributes. It then gives all of them one
 * shared FrameworkContext. In that order it calls Compose on every IComposable, and only after all
 * of them have composed does it call Run on every IRunnable. When the object is destroyed,
 * Shutdown is called in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrameLor.Framework.Core.Lifecycle
{
    /// <summary>
    /// Placed once in each scene. Gives the scene's roots one context, composes and runs them after
    /// the roots they depend on, and shuts them down in reverse order when the scene unloads.
    /// </summary>
    public sealed class FrameworkBootstrap : MonoBehaviour
    {
        /// <summary>
        /// Starts empty, so OnDestroy without a completed Awake shuts nothing down.
        /// </summary>
        private List<FrameworkRoot> _roots = new List<FrameworkRoot>();

        private void Awake()
        {
            var sceneRoots = new List<FrameworkRoot>();
            foreach (GameObject sceneObject in gameObject.scene.GetRootGameObjects())
            {
                sceneRoots.AddRange(sceneObject.GetComponentsInChildren<FrameworkRoot>());
            }

            List<FrameworkRoot> ordered = OrderByDependencies(sceneRoots);
            var context = new FrameworkContext(ordered);
            foreach (FrameworkRoot root in ordered)
            {
                root.Context = context;
            }

            _roots = ordered;

            foreach (IComposable composable in ordered.OfType<IComposable>())
            {
                composable.Compose();
            }

            foreach (IRunnable runnable in ordered.OfType<IRunnable>())
            {
                runnable.Run();
            }
        }

        private void OnDestroy()
        {
            // Reverse order means a root shuts down before the roots it depends on.
            for (int i = _roots.Count - 1; i >= 0; i--)
            {
                if (_roots[i] is IShutdownable shutdownable)
                {
                    shutdownable.Shutdown();
                }
            }
        }

        /// <summary>
        /// Each root comes after the roots it depends on; otherwise scene order is kept.
        /// </summary>
        private static List<FrameworkRoot> OrderByDependencies(List<FrameworkRoot> roots)
        {
            // Missing dependencies are reported first, so a lone root depending on an absent type
            // gets this message rather than the cycle message. Matching uses IsInstanceOfType, so
            // a root of a derived type also satisfies the dependency.
            foreach (FrameworkRoot root in roots)
            {
                foreach (Type dependency in DependenciesOf(root))
                {
                    if (!roots.Exists(dependency.IsInstanceOfType))
                    {
                        throw new InvalidOperationException(
                            $"{root.GetType().Name} depends on {dependency.Name}, which is not in the scene.");
                    }
                }
            }

            var ordered = new List<FrameworkRoot>();
            var pending = new List<FrameworkRoot>(roots);
            while (pending.Count > 0)
            {
                // Takes the first pending root, in scene order, that has no other pending root it
                // depends on. For example, with scene order A, B where A depends on B, the first
                // pass picks B and the second picks A. Because of the other != root test, a root
                // depending on its own type does not block itself.
                FrameworkRoot next = pending.Find(root => DependenciesOf(root).All(dependency =>
                    !pending.Exists(other => other != root && dependency.IsInstanceOfType(other))));

                // Null means every pending root waits on another pending root.
                if (next == null)
                {
                    throw new InvalidOperationException(
                        $"Roots depend on each other in a cycle: {string.Join(", ", pending.Select(root => root.GetType().Name))}.");
                }

                ordered.Add(next);
                pending.Remove(next);
            }

            return ordered;
        }

        private static IEnumerable<Type> DependenciesOf(FrameworkRoot root)
        {
            // Passing true includes DependsOn attributes declared on base classes.
            return root.GetType()
                .GetCustomAttributes(typeof(DependsOnAttribute), true)
                .Cast<DependsOnAttribute>()
                .Select(attribute => attribute.RootType);
        }
    }
}
