using Content.Shared.Body.Part;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.Autosurgeon;

[RegisterComponent, AutoGenerateComponentState, NetworkedComponent]
public sealed partial class AutoSurgeonComponent : Component
{
    /// <summary>
    ///     Whether this autosurgeon can only be used once. If this option is turned off, it will be an infinite autosurgeon.
    /// </summary>
    [DataField]
    public bool OneTimeUse = true;

    /// <summary>
    ///     How long it takes for all the components to be added to the user / new part?
    /// </summary>
    [DataField]
    public TimeSpan DoAfterTime = TimeSpan.FromSeconds(15);

    // These are of type ComponentRegistry to work with prototypes, which are defined as a dictionary of strings and components for YAML serialization.

    /// <summary>
    ///     What components should be added to the user?
    /// </summary>
    [DataField]
    public ComponentRegistry? ComponentsToUser;

    /// <summary>
    ///     What components should be added to the new part?
    /// </summary>
    [DataField]
    public ComponentRegistry? ComponentsToPart;

    /// <summary>
    ///     Which new part should be added to the user? ID of the entity prototype.
    /// </summary>
    [DataField]
    public string? NewPartProto;

    /// <summary>
    ///     Whether the autosurgeon is used.
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool Used;

    /// <summary>
    ///     What body part does this apply to?
    /// </summary>
    [DataField]
    public BodyPartType TargetBodyPart;

    /// <summary>
    /// Which side of TargetBodyPart is meant. If YAML leaves it unset, it keeps the enum's zero
    /// value.
    /// </summary>
    [DataField]
    public BodyPartSymmetry TargetBodyPartSymmetry;

    /// <summary>
    ///     What organ does this apply to?
    /// </summary>
    [DataField]
    public string? TargetOrgan;

    /// <summary>
    /// The default sound loops, so it does not end on its own when DoAfterTime runs out. It keeps
    /// playing until its audio entity is stopped.
    /// </summary>
    [DataField]
    public SoundSpecifier? Sound =
        new SoundPathSpecifier("/Audio/_Velrivo/Machines/autosurgeon.ogg",
            AudioParams.Default.WithLoop(true));

    /// <summary>
    /// Not a data field and not auto-networked, so it never comes from YAML or the server state. It
    /// can hold the entity of the playing sound, and stays null until set.
    /// </summary>
    [ViewVariables(VVAccess.ReadOnly)]
    public EntityUid? ActiveSound;
}
