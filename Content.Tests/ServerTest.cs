using System.Numerics;
using Content.Host;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;

namespace Content.Tests;

/// <summary>A test class that boots a server of its own, with the helpers its tests share.</summary>
public abstract class ServerTest(params string[] args) : IDisposable
{
    protected readonly ServerHost Server = ServerHost.Boot(args);

    public void Dispose() => Server.Shutdown();

    protected EntityManager Ents => Server.Entities;

    protected T Sys<T>() where T : IEntitySystem => Server.Systems.GetEntitySystem<T>();

    protected EntityUid Spawn(string? proto = null, float x = 0f, float y = 0f)
        => Ents.SpawnEntity(proto, new MapCoordinates(new Vector2(x, y), Server.DefaultMap));

    protected void Ticks(int count)
    {
        for (var i = 0; i < count; i++)
            Server.Tick();
    }
}
