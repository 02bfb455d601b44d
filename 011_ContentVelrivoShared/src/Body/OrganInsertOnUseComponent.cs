using Content.Shared.Body.Part;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Body;

/// <summary>
/// Attaches organ to organ slot on use of item.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class OrganInsertOnUseComponent : Component
{
    /// <summary>
    /// The organ slot to insert the part into.
    /// </summary>
    [DataField(required: true)]
    public string SlotId = default!;

    /// <summary>
    /// Marks organ as cannot be removable via manipulation.
    /// Use with caution, it could break medical tasks.
    /// </summary>
    [DataField]
    public bool PreventRemoval = true;

    /// <summary>
    /// Type of body part the organ goes into; required, so prototypes must set it, and the Other
    /// initializer only applies when built in code.
    /// </summary>
    [DataField(required: true)]
    public BodyPartType PartType = BodyPartType.Other;
}
