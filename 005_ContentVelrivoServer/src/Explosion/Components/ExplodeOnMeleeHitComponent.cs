using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Explosion.Components;

/// <summary>
/// Makes an entity with the component explode when a melee attack is performed on it.
/// </summary>
[RegisterComponent]
public sealed partial class ExplodeOnMeleeHitComponent : Component;
