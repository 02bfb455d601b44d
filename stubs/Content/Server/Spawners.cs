// Stand-in for the base game's spawn points: Content.Server.Spawners.Components.
using Content.Shared.Roles;
using Robust.Shared.Prototypes;

namespace Content.Server.Spawners.Components;

public enum SpawnPointType
{
    Unset = 0,
    LateJoin,
    Job,
    Observer,
}

/// <summary>Where players of a job (or late joiners) spawn.</summary>
[RegisterComponent]
public sealed partial class SpawnPointComponent : Component
{
    [DataField("spawn_type")]
    public SpawnPointType SpawnType = SpawnPointType.Unset;

    [DataField("job_id")]
    public ProtoId<JobPrototype>? Job;
}
