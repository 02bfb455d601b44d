/*
 * Packs a fishing spot's difficulty, active flag, optional start time and optional lure into a
 * network-serializable component state, with the lure held as a NetEntity for transmission.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Fishing.Components;

[Serializable, NetSerializable]
public sealed class ActiveFishingSpotComponentState(
    float fishDifficulty,
    bool isActive,
    TimeSpan? fishingStartTime,
    NetEntity? attachedFishingLure) : ComponentState
{
    public readonly float FishDifficulty = fishDifficulty;
    public bool IsActive = isActive;
    public TimeSpan? FishingStartTime = fishingStartTime;
    public NetEntity? AttachedFishingLure = attachedFishingLure;
}
