// Stand-in for the base game's armor: Content.Shared.Armor. Worn armor scales the damage its wearer takes.
using Content.Shared.Damage;
using Content.Shared.Damage.Systems;
using Content.Shared.Inventory;

namespace Content.Shared.Armor;

[RegisterComponent]
public sealed partial class ArmorComponent : Component
{
    [DataField(required: true)]
    public DamageModifierSet Modifiers = new();
}

public class SharedArmorSystem : EntitySystem
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<ArmorComponent, InventoryRelayedEvent<DamageModifyEvent>>(OnDamageModify);
    }

    private void OnDamageModify(Entity<ArmorComponent> ent, ref InventoryRelayedEvent<DamageModifyEvent> args)
    {
        args.Args.Damage = DamageSpecifier.ApplyModifierSet(args.Args.Damage, ent.Comp.Modifiers);
    }

    public void SetModifiers(Entity<ArmorComponent> ent, DamageModifierSet modifiers)
    {
        ent.Comp.Modifiers = modifiers;
        Dirty(ent);
    }
}
