/*
 * Defines settings loaded from data for a crewlet seed: an optional entity whitelist, a delay,
 * three localization keys for start and seed messages, and a sound.
 */
using Content.Server.Audio;
using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;

namespace Content.Omu.Server.Crewlet;

[RegisterComponent]
public sealed partial class CrewletSeedComponent : Component
{
    [DataField]
    public EntityWhitelist? Whitelist;

    /// <summary>
    /// Defaults to five seconds unless a prototype sets another value.
    /// </summary>
    [DataField]
    public TimeSpan Delay = TimeSpan.FromSeconds(5);

    [DataField]
    public LocId StartUserText = "crewlet-seed-start-user";

    [DataField]
    public LocId StartTargetText = "crewlet-seed-start-target";

    [DataField]
    public LocId SeedText = "crewlet-seed";

    [DataField]
    public SoundSpecifier SeedSound = new SoundPathSpecifier("/Audio/Voice/Slime/slime_squish.ogg");
}
