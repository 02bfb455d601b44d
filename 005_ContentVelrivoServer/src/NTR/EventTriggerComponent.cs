/*
 * Marks an entity with one event identifier, read from its prototype data.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.NTR;

[RegisterComponent]
public sealed partial class EventTriggerComponent : Component
{
    /// <summary>
    /// Required, so serialization reports an error when a prototype omits this field.
    /// </summary>
    [DataField(required: true)]
    public string EventId = string.Empty;
}
