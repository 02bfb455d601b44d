/*
 * Data-defined settings for a performed powerbomb. It extends BaseWrestlingEvent with sounds, two
 * timings and breakable table ids.
 */
using System;
using System.Collections.Generic;
using Content.Velrivo.Common.MartialArts;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MartialArts.Events;

public sealed partial class WrestlingPowerbombPerformedEvent : BaseWrestlingEvent
{
    [DataField]
    public SoundSpecifier? CritSound { get; set; }

    /// <summary>
    /// Falls back to the boxing bell when data gives no sound, while CritSound stays null.
    /// </summary>
    [DataField]
    public SoundSpecifier BellSound { get; set; } = new SoundPathSpecifier("/Audio/Weapons/boxingbell.ogg");

    /// <summary>
    /// Defaults to ten seconds. The float 10f widens to double for FromSeconds.
    /// </summary>
    [DataField]
    public TimeSpan SubmissionCooldown = TimeSpan.FromSeconds(10f);

    [DataField]
    public TimeSpan SlamDelay = TimeSpan.FromSeconds(0.58);

    [DataField("breakableTables")]
    public List<EntProtoId> BreakableTables = new();
}
