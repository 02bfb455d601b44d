using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Gangwars.Objectives.Components;

[RegisterComponent]
public sealed partial class GangEarnPointsConditionComponent : Component;
