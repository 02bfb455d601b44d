/*
 * Network-serializable event types describing a round intro. RoundIntroEvent carries one entity's
 * name, optional job and antag prototype IDs, a location string, and late-join and antag-body
 * flags. RoundIntroCoworkersEvent carries a list of RoundIntroCoworker entries plus a Teammates
 * flag. Both constructors only assign arguments to fields, with no validation.
 */
using System;
using System.Collections.Generic;
using Robust.Shared.Serialization;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Content.Shared.Roles;

namespace Content.Velrivo.Shared.RoundIntro;

[Serializable, NetSerializable]
public sealed class RoundIntroEvent : EntityEventArgs
{
    /// <summary>
    /// NetEntity rather than EntityUid, so the value can be serialized across the network.
    /// </summary>
    public NetEntity Entity;
    public string Name;
    public ProtoId<JobPrototype>? Job;
    public ProtoId<AntagPrototype>? Antag;
    public bool AntagBody;
    public string Location;
    public bool LateJoin;
    /// <summary>
    /// Left null when the constructor's optional altTitle argument is omitted.
    /// </summary>
    public AlternateJobTitle? AltTitle;

    public RoundIntroEvent(
        NetEntity entity,
        string name,
        ProtoId<JobPrototype>? job,
        ProtoId<AntagPrototype>? antag,
        bool antagBody,
        string location,
        bool lateJoin,
        AlternateJobTitle? altTitle = null)
    {
        Entity = entity;
        Name = name;
        Job = job;
        Antag = antag;
        AntagBody = antagBody;
        Location = location;
        LateJoin = lateJoin;
        AltTitle = altTitle;
    }
}

[Serializable, NetSerializable]
public sealed class RoundIntroCoworkersEvent : EntityEventArgs
{
    public List<RoundIntroCoworker> Coworkers;
    public bool Teammates;

    public RoundIntroCoworkersEvent(List<RoundIntroCoworker> coworkers, bool teammates)
    {
        Coworkers = coworkers;
        Teammates = teammates;
    }
}

/// <summary>
/// As a readonly record struct, entries compare by value.
/// </summary>
[Serializable, NetSerializable]
public readonly record struct RoundIntroCoworker(NetEntity Entity, string Name, ProtoId<JobPrototype>? Job, ProtoId<AntagPrototype>? Antag, AlternateJobTitle? AltTitle = null);
