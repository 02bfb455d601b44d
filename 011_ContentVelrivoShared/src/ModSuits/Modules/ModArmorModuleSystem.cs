/*
 * Recomputes the armor of modsuit parts from the armor module components installed in a suit.
 * Activating or deactivating an armor module rebuilds the ArmorComponent modifiers of every part
 * named in its Slots list. Each rebuild starts from the part prototype's base armor and folds in
 * every active armor module covering that slot. A module with an empty Slots list touches no part
 * and instead scales DamageModifyEvent damage raised on the module entity itself.
 */
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Armor;
using Content.Shared.Damage;
using Content.Shared.Damage.Prototypes;
using Content.Shared.Damage.Systems;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModArmorModuleSystem : EntitySystem
{
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly SharedArmorSystem _armor = default!;

    [SubscribeLocalEvent]
    private void OnActivated(Entity<ModArmorModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        // Rebuilds every slot the module covers instead of adding just this module's values, so
        // the part's result reflects all modules active at once.
        RefreshArmor(args.Suit, ent.Comp.Slots);
    }

    [SubscribeLocalEvent]
    private void OnDeactivated(Entity<ModArmorModuleComponent> ent, ref ModModuleDeactivatedEvent args)
    {
        RefreshArmor(args.Suit, ent.Comp.Slots);
    }

    [SubscribeLocalEvent]
    private void OnDamageModify(Entity<ModArmorModuleComponent> ent, ref DamageModifyEvent args)
    {
        // An empty Slots list makes the module global: its modifiers apply to damage raised on the
        // module rather than to a suit part.
        if (ent.Comp.Slots.Count == 0)
            args.Damage = DamageSpecifier.ApplyModifierSet(args.Damage, ent.Comp.Modifiers);
    }

    private void RefreshArmor(EntityUid suitUid, List<string> slots)
    {
        // Nothing to rebuild when the module covers no slot or the entity is not a modsuit.
        if (slots.Count == 0 || !TryComp<ModSuitComponent>(suitUid, out var suit))
            return;

        foreach (var slot in slots)
        {
            RefreshPartArmor((suitUid, suit), slot);
        }
    }

    private void RefreshPartArmor(Entity<ModSuitComponent> suit, string slot)
    {
        if (_modSuit.GetPart(suit, slot) is not { } part ||
            TerminatingOrDeleted(part) ||
            !TryComp(part, out ArmorComponent? armor))
        {
            return;
        }

        // The prototype's ArmorComponent is the base value, so each rebuild starts fresh and a
        // deactivated module's share disappears without having to be undone.
        var prototype = MetaData(part).EntityPrototype;
        if (prototype == null || !prototype.TryGetComponent<ArmorComponent>(out var baseArmor, Factory))
            return;

        // The dictionaries are copied so that adding module values never alters the prototype's
        // shared armor data; the pierce flags come only from the base.
        var aggregate = new DamageModifierSet
        {
            Coefficients = new Dictionary<ProtoId<DamageTypePrototype>, float>(baseArmor.Modifiers.Coefficients),
            FlatReduction = new Dictionary<ProtoId<DamageTypePrototype>, float>(baseArmor.Modifiers.FlatReduction),
            IgnoreArmorPierceFlags = baseArmor.Modifiers.IgnoreArmorPierceFlags
        };

        foreach (var module in suit.Comp.ModulesContainer.ContainedEntities)
        {
            // A module counts only if it covers this slot and its ModModuleComponent reports
            // Active.
            if (!TryComp<ModArmorModuleComponent>(module, out var moduleArmor) ||
                !moduleArmor.Slots.Contains(slot) ||
                !TryComp<ModModuleComponent>(module, out var state) ||
                !state.Active)
            {
                continue;
            }

            foreach (var (type, value) in moduleArmor.Modifiers.Coefficients)
            {
                // Coefficients multiply: a base Blunt of 0.8 and a module value of 0.9 give 0.72.
                // A type missing from the base takes the module's value.
                aggregate.Coefficients[type] = aggregate.Coefficients.TryGetValue(type, out var current)
                    ? current * value
                    : value;
            }

            foreach (var (type, value) in moduleArmor.Modifiers.FlatReduction)
            {
                // Flat reductions add: a base of 2 plus a module's 3 gives 5.
                aggregate.FlatReduction[type] = aggregate.FlatReduction.TryGetValue(type, out var current)
                    ? current + value
                    : value;
            }
        }

        _armor.SetModifiers((part, armor), aggregate);
    }
}
