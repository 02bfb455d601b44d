/*
 * Registers a component whose only data is a required entity table selector naming scheduled game
 * rules.
 */
using Content.Shared.EntityTable.EntitySelectors;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.StationEvents.Components;

[RegisterComponent]
public sealed partial class SelectedGameRulesComponent : Component
{
    /// <summary>
    /// Marked required, so entity data must supply it; default! only silences nullability until
    /// deserialization assigns it.
    /// </summary>
    [DataField(required: true)]
    public EntityTableSelector ScheduledGameRules = default!;
}
