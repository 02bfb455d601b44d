using Content.Shared.StatusIcon;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;


namespace Content.Velrivo.Shared.Radio;

/// <summary>
/// Overrides the job icon and optionally the job name shown over the radio.
/// </summary>
[RegisterComponent, Access(typeof(RadioJobIconSystem))]
public sealed partial class RadioJobIconOverrideComponent : Component
{
    /// <summary>
    /// Must be set in every definition; a definition without it fails to load.
    /// </summary>
    [DataField(required: true)]
    public ProtoId<JobIconPrototype> JobIcon;

    /// <summary>
    /// Left null unless a definition sets it, so only the icon is overridden.
    /// </summary>
    [DataField]
    public LocId? JobName = null;
}
