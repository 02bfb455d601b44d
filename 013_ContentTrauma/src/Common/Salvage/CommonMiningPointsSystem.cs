namespace Content.Trauma.Common.Salvage;

/// <summary>
/// The system allowed to change <see cref="MiningPointsComponent.Points"/>; the shared and server sides derive from it.
/// </summary>
public abstract class CommonMiningPointsSystem : EntitySystem;
