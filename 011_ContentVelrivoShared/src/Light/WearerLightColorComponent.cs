namespace Content.Velrivo.Shared.Light;

using Content.Shared.Humanoid.Prototypes;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

/// <summary>
///     Makes this entity's light color shift depending on what color the wearer makes the light. Will set the entity
///     back to the default color after the wearer leaves.
/// </summary>
[NetworkedComponent]
[AutoGenerateComponentState]
[RegisterComponent]
public sealed partial class WearerLightColorComponent : Component
{
    /// <summary>
    /// Color restored once the wearer leaves; it has no DataField or AutoNetworkedField, so it is
    /// neither loaded from prototypes nor synced.
    /// </summary>
    public Color DefaultColor;

    /// <summary>
    /// Species whose wearers drive the color, defaulting to the "Plasmaman" prototype ID.
    /// </summary>
    [DataField]
    public ProtoId<SpeciesPrototype>? Species = "Plasmaman";

    /// <summary>
    ///     If set to true, this light will not update with the entity who's wearing it's color.
    /// </summary>
    [AutoNetworkedField]
    public bool LightSuppressed;
}
