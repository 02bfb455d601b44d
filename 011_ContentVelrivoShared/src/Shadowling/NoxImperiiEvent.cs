using Content.Shared.Actions;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using System.Numerics;

namespace Content.Velrivo.Shared.Shadowling;

/// <summary>
/// Used on the Nox Imperii action.
/// Makes a whole station dark.
/// </summary>
[Serializable, NetSerializable]
public sealed partial class NoxImperiiEvent : InstantActionEvent
{
}
