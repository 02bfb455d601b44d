/*
 * Defines the data a billiards table's bound user interface sends over the network: serializable
 * ball and player records, and messages for aiming, shooting, placing the cue, starting a game in
 * a chosen mode, joining, leaving and skipping. The aim and shoot messages carry the same
 * direction and power pair, so a receiver tells an aim preview from a stroke only by the message
 * type.
 */
using System.Numerics;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Shared.Billiards;

/// <summary>
/// Unlike the player record, this one is also a DataRecord, so the serialization manager can read
/// and write it as a data definition as well as send it over the network.
/// </summary>
[Serializable, DataRecord, NetSerializable]
public record struct BilliardsBall(Vector2 Position, bool Pocketed);

/// <summary>
/// The player is referenced by NetEntity because that identifier stays valid on both client and
/// server, unlike a local entity id.
/// </summary>
[Serializable, NetSerializable]
public readonly record struct BilliardsPlayer(NetEntity Entity, string Name, int Score);

[Serializable, NetSerializable]
public sealed class BilliardsAimMessage(Vector2 direction, float power) : BoundUserInterfaceMessage
{
    public readonly Vector2 Direction = direction;
    public readonly float Power = power;
}

[Serializable, NetSerializable]
public sealed class BilliardsShootMessage(Vector2 direction, float power) : BoundUserInterfaceMessage
{
    public readonly Vector2 Direction = direction;
    public readonly float Power = power;
}

[Serializable, NetSerializable]
public sealed class BilliardsPlaceCueMessage(Vector2 position) : BoundUserInterfaceMessage
{
    public readonly Vector2 Position = position;
}

[Serializable, NetSerializable]
public sealed class BilliardsNewGameMessage(BilliardsMode mode) : BoundUserInterfaceMessage
{
    public readonly BilliardsMode Mode = mode;
}

/// <summary>
/// Join, leave and skip carry no fields, so the message type alone is the request.
/// </summary>
[Serializable, NetSerializable]
public sealed class BilliardsJoinMessage : BoundUserInterfaceMessage;

[Serializable, NetSerializable]
public sealed class BilliardsLeaveMessage : BoundUserInterfaceMessage;

[Serializable, NetSerializable]
public sealed class BilliardsSkipMessage : BoundUserInterfaceMessage;
