// Stand-in for the engine's view-variables marks: Robust.Shared.ViewVariables. They only mark members.
namespace Robust.Shared.ViewVariables;

public enum VVAccess : byte
{
    ReadOnly = 0,
    ReadWrite = 1,
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ViewVariablesAttribute(VVAccess access = VVAccess.ReadOnly) : Attribute
{
    public VVAccess Access { get; } = access;
}
