/*
 * Registers a networked entity component whose only data is the time value SilencedTime.
 */
using Robust.Shared.Serialization;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MartialArts.Components;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class KravMagaSilencedComponent : Component
{
    /// <summary>
    /// DataField lets prototype or saved data set this value; otherwise it starts at TimeSpan.Zero.
    /// </summary>
    [DataField]
    public TimeSpan SilencedTime = TimeSpan.Zero;
}
