using Content.Shared.Examine;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Map;
using Robust.Shared.Serialization.TypeSerializers.Implementations;

namespace Content.Velrivo.Shared.ObraDinn;

/// <summary>
/// This component is added to any entity when it's killed in Obra Dinn server mode.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ObraDinnBodyComponent : Component
{
    /// <summary>
    /// Where the entity died at.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityCoordinates? Location;

    /// <summary>
    /// What map did this entity die on.
    /// </summary>
    [DataField, AutoNetworkedField]
    public MapId? Map;

    /// <summary>
    /// Range where entities will be considered to witness this body's death.
    /// </summary>
    [DataField]
    public float WitnessRange = 4f;

    /// <summary>
    /// Entities that heard or saw this entity's death.
    /// </summary>
    [DataField]
    public List<ObraDinnWitness> Witnesses = [];
}
