/*
 * Networked component pairing a required action prototype with an optional action entity, whose
 * value alone is synced to clients.
 */
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Augments;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class AugmentActionComponent : Component
{
    /// <summary>
    /// Null by default; auto-networked so clients see the same entity.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? ActionEntity;

    /// <summary>
    /// Required, so prototypes lacking it fail to load.
    /// </summary>
    [DataField(required: true)]
    public EntProtoId Action;
}
