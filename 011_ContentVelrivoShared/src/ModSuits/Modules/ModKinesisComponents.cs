using System;
using Robust.Shared.GameObjects;
using Robust.Shared.Map;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Analyzers;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModKinesisUserComponent : Component
{
    /// <summary>
    /// Auto-networked so the client also knows which module this user acts through; null when none.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Module;
}

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModKinesisHeldComponent : Component
{
    /// <summary>
    /// The module holding this entity, networked so both sides agree.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Module;
}

/// <summary>
/// Raised by the client to the server when desiring to pull a target towards them.
/// </summary>
[Serializable, NetSerializable]
public sealed class ModKinesisGrabEvent : EntityEventArgs
{
    /// <summary>
    /// Sent as NetEntity because a bare EntityUid differs between client and server.
    /// </summary>
    public NetEntity Target;

    /// <summary>
    /// Cursor position at grab time, networked for the same reason.
    /// </summary>
    public NetCoordinates Cursor;
}

/// <summary>
/// Raised by the server if the client sent a request to hold an entity.
/// Then this event raised by the client if hovered cursor is released.
/// </summary>
[Serializable, NetSerializable]
public sealed class ModKinesisCursorEvent : EntityEventArgs
{
    public NetCoordinates Cursor;
}

/// <summary>
/// Raised by the client to throw an actually held entity, or to simply make an empty throw.
/// </summary>
[Serializable, NetSerializable]
public sealed class ModKinesisReleaseEvent : EntityEventArgs;
