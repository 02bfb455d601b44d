using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Map;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModCandelaModuleComponent : Component
{
    /// <summary>
    /// Only objects on this whitelist will get marked.
    /// </summary>
    [DataField]
    public EntityWhitelist? Whitelist;

    /// <summary>
    /// Max distance to the last beacon for a new beacon to count as a line.
    /// </summary>
    [DataField]
    public float Spacing = 6f;

    [DataField]
    public SoundSpecifier Sound = new SoundPathSpecifier("/Audio/Effects/thunk.ogg");

    /// <summary>
    /// Not a data field or networked, so it starts null on every spawn; null means there is no
    /// beacon to measure Spacing from.
    /// </summary>
    [ViewVariables]
    public MapCoordinates? LastBeacon;

    /// <summary>
    /// Runtime-only, like LastBeacon.
    /// </summary>
    [ViewVariables]
    public bool WarnedEmpty;
}
