/*
 * Holds the data for random, species-dependent scares; only PolybiusSpeciesScaresSystem may change
 * it. Scares maps a species ID to its candidate list. Each scare can carry an emote, a delay, a
 * popup, an optional sound and an optional entity to spawn.
 */
using System.Collections.Generic;
using Content.Shared.Chat.Prototypes;
using Content.Shared.Humanoid.Prototypes;
using Content.Shared.Popups;
using Robust.Shared.Analyzers;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Server.Arcade;

[RegisterComponent, AutoGenerateComponentPause, Access(typeof(PolybiusSpeciesScaresSystem))]
public sealed partial class PolybiusSpeciesScaresComponent : Component
{
    /// <summary>
    /// The gap between scare attempts is drawn at random between MinTimeBetweenScares and this
    /// value.
    /// </summary>
    [DataField(required: true)]
    public TimeSpan MaxTimeBetweenScares;

    [DataField(required: true)]
    public TimeSpan MinTimeBetweenScares;

    /// <summary>
    /// This is an absolute game time, so it is serialized as an offset and shifted while the entity
    /// is paused.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextScareTime;

    /// <summary>
    /// This field has no DataField, so unlike PendingScareTime it is not part of the serialized
    /// data.
    /// </summary>
    public PolybiusSpeciesScare? PendingScare;

    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan PendingScareTime;

    [DataField(required: true)]
    public Dictionary<ProtoId<SpeciesPrototype>, List<PolybiusSpeciesScare>> Scares = new();
}

[DataDefinition]
public sealed partial class PolybiusSpeciesScare
{
    [DataField]
    public ProtoId<EmotePrototype>? Emote;

    [DataField]
    public TimeSpan Delay;

    [DataField(required: true)]
    public LocId Popup;

    [DataField]
    public PopupType PopupType = PopupType.Medium;

    [DataField]
    public SoundSpecifier? Sound;

    /// <summary>
    /// Radius of the random offset from the entity at which the sound plays; 0 places it on the
    /// entity.
    /// </summary>
    [DataField]
    public float SoundDistance;

    [DataField]
    public EntProtoId? Spawn;
}
