/*
 * Message types for wrestling moves. Every class except the catchphrase event is marked
 * Serializable and NetSerializable, so it can be sent over the network. Those classes name
 * entities by NetEntity, which the receiving side must resolve to its own entities. They also
 * carry the sounds to play and flags for how the target lands. Each constructor copies its
 * arguments straight into public fields with no checks.
 */
using System;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.MartialArts.Events;

/// <summary>
/// Carries only the target and no performer, unlike the dropkick, RKO and elbow-drop events.
/// </summary>
[Serializable, NetSerializable]
public sealed class WrestlingSuplexAnimationEvent : EntityEventArgs
{
    public NetEntity Target;
    public SoundSpecifier LandSound;
    public bool LandedDown;

    public WrestlingSuplexAnimationEvent(NetEntity target, SoundSpecifier landSound, bool landedDown)
    {
        Target = target;
        LandSound = landSound;
        LandedDown = landedDown;
    }
}

/// <summary>
/// Names both performer and target as NetEntity values, because entity ids are not shared between
/// server and client.
/// </summary>
[Serializable, NetSerializable]
public sealed class WrestlingDropkickAnimationEvent : EntityEventArgs
{
    public NetEntity Performer;
    public NetEntity Target;
    public SoundSpecifier ImpactSound;

    public WrestlingDropkickAnimationEvent(NetEntity performer, NetEntity target, SoundSpecifier impactSound)
    {
        Performer = performer;
        Target = target;
        ImpactSound = impactSound;
    }
}

/// <summary>
/// Carries two sounds, impact and crowd, plus the same LandedDown flag that the suplex and DDT
/// events use.
/// </summary>
[Serializable, NetSerializable]
public sealed class WrestlingRkoAnimationEvent : EntityEventArgs
{
    public NetEntity Performer;
    public NetEntity Target;
    public SoundSpecifier ImpactSound;
    public SoundSpecifier CrowdSound;
    public bool LandedDown;

    public WrestlingRkoAnimationEvent(NetEntity performer, NetEntity target, SoundSpecifier impactSound, SoundSpecifier crowdSound, bool landedDown)
    {
        Performer = performer;
        Target = target;
        ImpactSound = impactSound;
        CrowdSound = crowdSound;
        LandedDown = landedDown;
    }
}

/// <summary>
/// HeadFirst and LandedDown are separate flags, so all four combinations can be sent.
/// </summary>
[Serializable, NetSerializable]
public sealed class WrestlingDdtAnimationEvent : EntityEventArgs
{
    public NetEntity Target;
    public SoundSpecifier ImpactSound;
    public bool HeadFirst;
    public bool LandedDown;

    public WrestlingDdtAnimationEvent(NetEntity target, SoundSpecifier impactSound, bool headFirst, bool landedDown)
    {
        Target = target;
        ImpactSound = impactSound;
        HeadFirst = headFirst;
        LandedDown = landedDown;
    }
}

[Serializable, NetSerializable]
public sealed class WrestlingElbowDropAnimationEvent : EntityEventArgs
{
    public NetEntity Performer;
    public NetEntity Target;
    public SoundSpecifier ImpactSound;

    public WrestlingElbowDropAnimationEvent(NetEntity performer, NetEntity target, SoundSpecifier impactSound)
    {
        Performer = performer;
        Target = target;
        ImpactSound = impactSound;
    }
}

/// <summary>
/// Carries the target and four sounds but no performer. BellSound and CritSound match same-named
/// fields on WrestlingPowerbombPerformedEvent.
/// </summary>
[Serializable, NetSerializable]
public sealed class WrestlingSlamAnimationEvent : EntityEventArgs
{
    public NetEntity Target;
    public SoundSpecifier SlamSound;
    public SoundSpecifier CrowdSound;
    public SoundSpecifier BellSound;
    public SoundSpecifier CritSound;

    public WrestlingSlamAnimationEvent(NetEntity target, SoundSpecifier slamSound, SoundSpecifier crowdSound, SoundSpecifier bellSound, SoundSpecifier critSound)
    {
        Target = target;
        SlamSound = slamSound;
        CrowdSound = crowdSound;
        BellSound = bellSound;
        CritSound = critSound;
    }
}

/// <summary>
/// Carries only a sound, with no entity attached to place it.
/// </summary>
[Serializable, NetSerializable]
public sealed class WrestlingBeltCheerEvent : EntityEventArgs
{
    public SoundSpecifier Sound;

    public WrestlingBeltCheerEvent(SoundSpecifier sound)
    {
        Sound = sound;
    }
}

/// <summary>
/// Has no NetSerializable attribute, so unlike the other events here it cannot be sent over the
/// network.
/// </summary>
public sealed class WrestlingCatchphraseEvent : EntityEventArgs
{
    public string Message;

    public WrestlingCatchphraseEvent(string message)
    {
        Message = message;
    }
}
