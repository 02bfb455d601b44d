using Robust.Shared.GameStates;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Add to a person so they can own crewlets.
/// </summary>
[RegisterComponent]
public sealed partial class CrewletOwnerComponent : Component
{
    /// <summary>
    /// Crewlets this person owns.
    /// </summary>
    [DataField]
    public HashSet<EntityUid> Crewlets = new();
}
