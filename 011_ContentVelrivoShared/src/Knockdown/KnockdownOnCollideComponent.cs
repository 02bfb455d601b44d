/*
 * Registered ECS component that carries one flag, DropItems, which other systems can read from the
 * entity.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;


namespace Content.Velrivo.Shared.Knockdown;

[RegisterComponent]
public sealed partial class KnockdownOnCollideComponent : Component
{
    /// <summary>
    /// Loaded from prototype data; it stays false unless the data sets it.
    /// </summary>
    [DataField]
    public bool DropItems = false;
}
