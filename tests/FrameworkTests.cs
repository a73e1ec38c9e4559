/*
 * Roots derived from RecordingRoot go into a throwaway scene built by StartWith, and a shared
 * static Calls list records their Compose, Run and Shutdown calls so the whole lifecycle order can
 * be compared at once. Other tests drive FrameworkContext's service registry and EventBus
 * directly, without a scene. StartWith clears Calls, so a test reads Calls after the scene it
 * checks and before the next StartWith.
 */
using System;
using System.Collections.Generic;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;
using Xunit;

/// <summary>The rules of the framework that every scene rests on.</summary>
public class FrameworkTests : GameTest
{
    /// <summary>
    /// Static so that roots created by AddComponent, not by the test, can reach it; GetType gives
    /// the subclass name, such as "Run RootB".
    /// </summary>
    private static readonly List<string> Calls = new List<string>();

    public abstract class RecordingRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
    {
        public void Compose() => Calls.Add("Compose " + GetType().Name);
        public void Run() => Calls.Add("Run " + GetType().Name);
        public void Shutdown() => Calls.Add("Shutdown " + GetType().Name);
    }

    public class RootA : RecordingRoot { }

    public class RootD : RecordingRoot { }

    [DependsOn(typeof(RootA))]
    public class RootB : RecordingRoot { }

    /// <summary>
    /// Lists RootB before RootA, yet the expected order puts A first, so the order follows
    /// dependencies rather than attribute order.
    /// </summary>
    [DependsOn(typeof(RootB))]
    [DependsOn(typeof(RootA))]
    public class RootC : RecordingRoot { }

    [DependsOn(typeof(CycleB))]
    public class CycleA : RecordingRoot { }

    [DependsOn(typeof(CycleA))]
    public class CycleB : RecordingRoot { }

    private void StartWith(params Type[] roots)
    {
        Calls.Clear();
        EngineLoop.RegisterScene("Roots", () =>
        {
            new GameObject("Bootstrap").AddComponent<FrameworkBootstrap>();
            foreach (Type root in roots) new GameObject(root.Name).AddComponent(root);
        });
        Start("Roots");
    }

    [Fact]
    public void RootsComposeAndRunAfterTheirDependenciesAndShutDownInReverse()
    {
        // Added as C, B, D, A: D and A have no dependencies and keep that scene order (D before
        // A), B follows A, and C follows both. Leaving for the main menu adds the Shutdown calls
        // in exactly reverse order.
        StartWith(typeof(RootC), typeof(RootB), typeof(RootD), typeof(RootA));
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(Scenes.MainMenu);
        Game.Frame();
        Assert.Equal(new[]
        {
            "Compose RootD", "Compose RootA", "Compose RootB", "Compose RootC",
            "Run RootD", "Run RootA", "Run RootB", "Run RootC",
            "Shutdown RootC", "Shutdown RootB", "Shutdown RootA", "Shutdown RootD"
        }, Calls);
    }

    [Fact]
    public void AMissingDependencyOrACycleStopsTheSceneNamingTheRoots()
    {
        StartWith(typeof(RootB));
        Assert.Contains("error: InvalidOperationException: RootB depends on RootA, which is not in the scene.", Output);

        StartWith(typeof(RootA), typeof(CycleA), typeof(CycleB));
        Assert.Contains("error: InvalidOperationException: Roots depend on each other in a cycle: CycleA, CycleB.", Output);
        // Calls was cleared by the second StartWith, so this covers only the cycle scene: not even
        // RootA, which has no dependencies, was composed.
        Assert.Empty(Calls);
    }

    [Fact]
    public void ServicesAreFoundByTypeAndRegisteredOnce()
    {
        // With no roots, TryGetService reports the absence as false, while GetService and GetRoot
        // throw.
        var context = new FrameworkContext(Array.Empty<FrameworkRoot>());
        Assert.False(context.TryGetService(out IEventBus _));
        Assert.Throws<InvalidOperationException>(() => context.GetService<IEventBus>());
        Assert.Throws<InvalidOperationException>(() => context.GetRoot<RoomRoot>());

        var first = new EventBus();
        var second = new EventBus();
        context.RegisterService<IEventBus>(first, false);
        // With the flag false, a second registration for the same type throws and the first stays;
        // with true, it replaces it.
        Assert.Throws<InvalidOperationException>(() => context.RegisterService<IEventBus>(second, false));
        Assert.Same(first, context.GetService<IEventBus>());
        context.RegisterService<IEventBus>(second, true);
        Assert.Same(second, context.GetService<IEventBus>());
    }

    [Fact]
    public void ASubscriptionEndsWhenDisposedEvenDuringAPublish()
    {
        var bus = new EventBus();
        var heard = new List<string>();
        IDisposable later = null;
        IDisposable first = bus.Subscribe<int>(value =>
        {
            heard.Add($"first {value}");
            // Disposing later during the publish of 1 keeps it from hearing that same publish,
            // while last still hears it, and the string subscriber never hears ints; the result is
            // first 1, last 1, then only last 2.
            later.Dispose();
        });
        later = bus.Subscribe<int>(value => heard.Add($"later {value}"));
        bus.Subscribe<int>(value => heard.Add($"last {value}"));
        bus.Subscribe<string>(value => heard.Add(value));

        bus.Publish(1);
        first.Dispose();
        bus.Publish(2);
        Assert.Equal(new[] { "first 1", "last 1", "last 2" }, heard);
    }

    [Fact]
    public void AFailedSceneLoadLeavesTheSceneAndLogsWhy()
    {
        Start("Level1");
        var room = UnityEngine.Object.FindAnyObjectByType<RoomRoot>();
        // Both results are discarded; each failure shows only as a logged error, and after the
        // wait the screen still starts with Level1.
        _ = room.LoadScene("");
        _ = room.LoadScene("Nowhere");
        Play("wait 0.1");
        Assert.StartsWith("scene Level1,", Screen);
        Assert.Contains("error: Failed to load scene: Scene name is empty.", Output);
        Assert.Contains("error: Failed to load scene: Scene 'Nowhere' is not in the build.", Output);
    }
}
