// Stand-in for the engine's networked-state attributes: Robust.Shared.GameStates. State is not sent anywhere.
namespace Robust.Shared.GameStates
{

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class NetworkedComponentAttribute : Attribute;
}

namespace Robust.Shared.Analyzers
{
/// <summary>
/// No source generator reads these flags here, so they change nothing.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class AutoGenerateComponentStateAttribute(bool raiseAfterAutoHandleState = false, bool fieldDeltas = false, bool sendOnlyToOwner = false) : Attribute
{
    public bool RaiseAfterAutoHandleState { get; } = raiseAfterAutoHandleState;
    public bool FieldDeltas { get; } = fieldDeltas;
    public bool SendOnlyToOwner { get; } = sendOnlyToOwner;
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class AutoNetworkedFieldAttribute : Attribute;
}
