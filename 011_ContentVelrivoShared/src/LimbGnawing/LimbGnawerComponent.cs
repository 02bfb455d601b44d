using Content.Shared.Body.Part;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.LimbGnawing;

/// <summary>
/// Indicates that whoever has this component can gnaw limbs off corpses.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class LimbGnawerComponent : Component
{
    /// <summary>
    /// How long it takes to gnaw off a limb.
    /// </summary>
    [DataField]
    public TimeSpan Delay = TimeSpan.FromSeconds(6);

    /// <summary>
    /// List of which limbs you can gnaw off.
    /// </summary>
    [DataField]
    public List<BodyPartType> PartTypes = new()
    {
        BodyPartType.Hand,
        BodyPartType.Foot,
        BodyPartType.Arm,
        BodyPartType.Leg,
    };
}
