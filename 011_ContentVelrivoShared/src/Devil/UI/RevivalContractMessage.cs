/*
 * Carries one accepted-or-declined answer about a revival contract as a bound user interface
 * message.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Devil.UI;

/// <summary>
/// Both attributes let the message be sent over the network.
/// </summary>
[NetSerializable, Serializable]
public sealed class RevivalContractMessage(bool accepted) : BoundUserInterfaceMessage
{
    public bool Accepted { get; } = accepted;
}
