/*
 * Registers an entity component holding one optional serialized string, which defaults to null.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Spawn.Components;

[RegisterComponent]
public sealed partial class UniqueEntityCheckerComponent : Component
{
    /// <summary>
    /// Stays null when the entity's data does not set this field.
    /// </summary>
    [DataField]
    public string? MarkerName = null;
}
