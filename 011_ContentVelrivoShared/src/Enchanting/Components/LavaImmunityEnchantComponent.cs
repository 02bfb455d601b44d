/*
 * Marks an entity with an enchant that carries a step-trigger group; it is synced over the
 * network, and only LavaImmunityEnchantSystem may write to it.
 */
using Content.Velrivo.Shared.Enchanting.Systems;
using Content.Shared.StepTrigger.Prototypes;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Enchanting.Components;

[RegisterComponent, NetworkedComponent]
[Access(typeof(LavaImmunityEnchantSystem))]
[EntityCategory("Enchants")]
public sealed partial class LavaImmunityEnchantComponent : Component
{
    /// <summary>
    /// Serialized under the key "group". By default it holds only the "Lava" step-trigger type,
    /// cast from a string to a prototype ID.
    /// </summary>
    [DataField("group")]
    public StepTriggerGroup Group = new()
    {
        Types = [ (ProtoId<StepTriggerTypePrototype>) "Lava" ],
    };
}
