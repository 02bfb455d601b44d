// Stand-in for the engine's content entry points: Robust.Shared.ContentPack.
using System.Reflection;
using Robust.Shared.IoC;

namespace Robust.Shared.ContentPack;

public enum ModRunLevel
{
    PreInit,
    Init,
    PostInit,
}

public abstract class GameShared
{
    public virtual void PreInit() { }
    public virtual void Init() { }
    public virtual void PostInit() { }
    public virtual void Update(ModUpdateLevel level, float frameTime) { }
    public virtual void Shutdown() { }
}

public abstract class GameServer : GameShared;

/// <summary>
/// Only two update levels exist in this stub; the engine's enum also has frame and input levels.
/// </summary>
public enum ModUpdateLevel
{
    PreEngine,
    PostEngine,
}

/// <summary>Finds the entry points of the content assemblies and calls them stage by stage.</summary>
public sealed class ModLoader
{
    private readonly List<GameShared> _entryPoints = new();

    public IReadOnlyList<GameShared> EntryPoints => _entryPoints;

    /// <summary>The last stage that every entry point has run.</summary>
    public ModRunLevel? RunLevel { get; private set; }

    public void LoadGameAssembly(Assembly assembly)
    {
        foreach (var type in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(GameShared).IsAssignableFrom(t)).OrderBy(t => t.FullName))
            _entryPoints.Add((GameShared) Activator.CreateInstance(type)!);
    }

    public void BroadcastRunLevel(ModRunLevel level)
    {
        foreach (var entry in _entryPoints)
        {
            switch (level)
            {
                case ModRunLevel.PreInit:
                    entry.PreInit();
                    break;
                case ModRunLevel.Init:
                    entry.Init();
                    break;
                case ModRunLevel.PostInit:
                    entry.PostInit();
                    break;
            }
        }

        RunLevel = level;
    }

    public void BroadcastUpdate(ModUpdateLevel level, float frameTime)
    {
        foreach (var entry in _entryPoints)
            entry.Update(level, frameTime);
    }

    public void Shutdown()
    {
        foreach (var entry in _entryPoints)
            entry.Shutdown();
    }
}
