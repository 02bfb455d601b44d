using Content.Host;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.ContentPack;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;

// The engine keeps one IoC container per process, so servers boot one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Content.Tests;

public sealed class BootTests
{
    [Fact]
    public void BootRunsEntryPointsAndLoadsSystemsCommandsAndPrototypes()
    {
        var server = ServerHost.Boot([]);

        Assert.Equal(ModRunLevel.PostInit, server.Mods.RunLevel);
        Assert.Contains(server.Mods.EntryPoints, e => e is Content.Omu.Shared.Entry.EntryPoint);
        Assert.Contains(server.Mods.EntryPoints, e => e is Content.Lavaland.Common.Entry.EntryPoint);
        Assert.Contains(server.Systems.AllSystems, s => s is SharedMapSystem);
        Assert.Contains("quit", server.Console.AvailableCommands.Keys);
        Assert.Equal("steel folding chair", server.Prototypes.Index<EntityPrototype>("ChairFoldingSteel").Name);

        server.Console.ExecuteCommand("quit");
        Assert.False(server.Running);
        server.Shutdown();
    }

    [Fact]
    public void FixedPoint2RoundsToHundredthsAndKeepsExactSums()
    {
        Assert.Equal(FixedPoint2.New(10), (FixedPoint2) 10);
        Assert.Equal(0.3f, (FixedPoint2.New(0.1f) + FixedPoint2.New(0.2f)).Float());
        Assert.Equal(1.01f, FixedPoint2.New(1.005).Float());
        Assert.Equal(-1.01f, FixedPoint2.New(-1.005f).Float());
        Assert.Equal(3.33f, (FixedPoint2.New(10) / 3).Float());
        Assert.Equal(2.25f, (FixedPoint2.New(1.5f) * FixedPoint2.New(1.5f)).Float());
        Assert.Equal(1, FixedPoint2.New(1.99f).Int());
        Assert.Equal(FixedPoint2.New(2), FixedPoint2.Min(FixedPoint2.New(2), FixedPoint2.New(2.01f)));
        Assert.True(FixedPoint2.New(0.01f) > FixedPoint2.Zero);
        Assert.Equal("1.5", FixedPoint2.New(1.5f).ToString());
    }
}
