/*
 * Registered component holding a set of network user ids, with each id kept at most once.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Robust.Shared.GameObjects;
using Robust.Shared.Network;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.PlayerListener;

[RegisterComponent]
public sealed partial class PlayerListenerComponent : Component
{
    /// <summary>
    /// Readonly fixes the set instance, not its contents, which can still change.
    /// </summary>
    [ViewVariables(VVAccess.ReadOnly)]
    public readonly HashSet<NetUserId> UserIds = new();

}
