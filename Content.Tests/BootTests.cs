/*
 * Boots a full server in-process through ServerHost and checks that mod entry points, engine
 * systems, console commands and prototypes loaded, then stops it with the quit command.
 */
using Content.Host;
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

        // Quit only clears Running; Shutdown is still called to tear the server down before
        // another test boots one.
        server.Console.ExecuteCommand("quit");
        Assert.False(server.Running);
        server.Shutdown();
    }
}
