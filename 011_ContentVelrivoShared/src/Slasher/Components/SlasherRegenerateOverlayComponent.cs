using System;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Velrivo.Shared.Slasher.Components;

/// <summary>
/// Component that causes the local player to visually regenerate.
/// Used to show the slasher has regenerated.
/// </summary>
[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState]
public sealed partial class SlasherRegenerateOverlayComponent : Component
{
    /// <summary>
    /// The time when the regeneration will end.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer))]
    [AutoNetworkedField]
    public TimeSpan EndTime;

    /// <summary>
    /// How long the regeneration lasts for
    /// </summary>
    [DataField]
    public TimeSpan Duration = TimeSpan.FromSeconds(3);
}
