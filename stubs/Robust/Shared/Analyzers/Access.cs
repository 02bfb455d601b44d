// Stand-in for the engine's analyzer attributes: Robust.Shared.Analyzers. They mark code; EntitySystem.AutoSubscriptions reads SubscribeLocalEvent.
namespace Robust.Shared.Analyzers;

[Flags]
public enum AccessPermissions : byte
{
    None = 0,
    Read = 1,
    Write = 2,
    Execute = 4,
    ReadWrite = Read | Write,
    ReadExecute = Read | Execute,
    WriteExecute = Write | Execute,
    ReadWriteExecute = Read | Write | Execute,
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
public sealed class AccessAttribute(params Type[] friends) : Attribute
{
    public Type[] Friends { get; } = friends;
    public AccessPermissions Self { get; set; } = AccessPermissions.ReadWriteExecute;
    public AccessPermissions Friend { get; set; } = AccessPermissions.ReadWriteExecute;
    public AccessPermissions Other { get; set; } = AccessPermissions.Read;
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method)]
public sealed class VirtualAttribute : Attribute;

/// <summary>Subscribes the method (directed: (Entity&lt;T&gt;, ref TEvent) or (EntityUid, T, TEvent); broadcast: (TEvent)).</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class SubscribeLocalEventAttribute(Type[]? before = null, Type[]? after = null) : Attribute
{
    public Type[]? Before { get; set; } = before;
    public Type[]? After { get; set; } = after;
}
