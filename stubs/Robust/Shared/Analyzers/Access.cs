// Stand-in for the engine's analyzer attributes: Robust.Shared.Analyzers. They only mark code.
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
