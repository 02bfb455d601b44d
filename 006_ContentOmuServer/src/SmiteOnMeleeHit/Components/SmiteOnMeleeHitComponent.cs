using Robust.Shared.GameObjects;

namespace Content.Omu.Server.SmiteOnMeleeHit.Components;

[RegisterComponent]
public sealed partial class SmiteOnMeleeHitComponent : Component;
