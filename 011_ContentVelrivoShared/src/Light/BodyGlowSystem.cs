/*
 * Dims an entity's point light according to glow shielding on its equipped items. On map init and
 * after each equip or unequip, UpdateGlow sums every item's Reduction and stores one minus that
 * sum, clamped to 0–1, as Factor. It then tints the light with the humanoid skin colour and scales
 * base radius and energy by Factor.
 */
using Content.Shared.Humanoid;
using Content.Shared.Inventory;
using Content.Shared.Inventory.Events;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Light;

public sealed class BodyGlowSystem : EntitySystem
{
    [Dependency] private readonly InventorySystem _inventory = default!;
    [Dependency] private readonly SharedPointLightSystem _lights = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<BodyGlowComponent, MapInitEvent>(OnMapInit);
        SubscribeLocalEvent<BodyGlowComponent, DidEquipEvent>(OnEquipped);
        SubscribeLocalEvent<BodyGlowComponent, DidUnequipEvent>(OnUnequipped);
    }

    private void OnMapInit(Entity<BodyGlowComponent> ent, ref MapInitEvent args)
    {
        UpdateGlow(ent);
    }

    private void OnEquipped(Entity<BodyGlowComponent> ent, ref DidEquipEvent args)
    {
        UpdateGlow(ent);
    }

    private void OnUnequipped(Entity<BodyGlowComponent> ent, ref DidUnequipEvent args)
    {
        UpdateGlow(ent);
    }

    private void UpdateGlow(Entity<BodyGlowComponent> ent)
    {
        // Entities without a point light are left untouched, and Factor keeps its previous value.
        if (!_lights.TryGetLight(ent, out var light))
            return;

        // reduce light if equipment has shielding
        var reduction = 0f;
        if (TryComp<InventoryComponent>(ent.Owner, out var inventory))
        {
            var slots = _inventory.GetSlotEnumerator((ent.Owner, inventory));
            // Shielding stacks across equipped items: two items at 0.25 give a reduction of 0.5.
            while (slots.NextItem(out var item))
            {
                if (TryComp<GlowShieldingComponent>(item, out var shielding))
                    reduction += shielding.Reduction;
            }
        }

        // set factor
        var factor = Math.Clamp(1f - reduction, 0f, 1f);
        ent.Comp.Factor = factor;

        // tint light with skin colour
        if (TryComp<HumanoidAppearanceComponent>(ent, out var humanoid))
        {
            _lights.SetColor(ent, humanoid.SkinColor, light);
        }

        // A reduction of 1.2 gives 1 - 1.2 = -0.2, clamped to 0, so the light turns off while
        // radius and energy keep their last values.
        if (factor <= 0) // disable light
        {
            _lights.SetEnabled(ent, false, light);
        }
        else // update light
        {
            _lights.SetRadius(ent, ent.Comp.BaseRadius * factor, light);
            _lights.SetEnergy(ent, ent.Comp.BaseEnergy * factor, light);
            // Enabling here turns the light back on once shielding that had disabled it is
            // removed.
            _lights.SetEnabled(ent, true, light);
        }
    }
}
