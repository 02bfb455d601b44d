using Robust.Shared.Serialization;

namespace Content.Omu.Shared.Billiards;

/// <summary>
/// The rules a table is played by. Freeplay, the default, has no seats or turns and is never
/// racked as a new game.
/// </summary>
[Serializable, NetSerializable]
public enum BilliardsMode : byte
{
    Freeplay,
    Casual,
    SolidsStripes,
    Killer,
    FewestShots,
    TimeAttack,
}
