using System.Collections.Generic;
using Robust.Shared.Analyzers;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.AlertLevel;

/// <summary>
/// Overrides the sound emitted by an EmitSoundOnActivate/EmitSoundOnUse from the station's alert level.
/// </summary>
[RegisterComponent, Access(typeof(AlertLevelEmitSoundSystem))]
public sealed partial class AlertLevelEmitSoundComponent : Component
{
    /// <summary>
    /// Played when there is no station alert level or the current level has no entry in Sounds.
    /// </summary>
    [DataField(required: true)]
    public SoundSpecifier DefaultSound;

    /// <summary>
    /// Keyed by the alert level ID, compared against the station's current level.
    /// </summary>
    [DataField]
    public Dictionary<string, SoundSpecifier> Sounds = new();
}
