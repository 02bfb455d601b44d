/*
 * Lets a modsuit module give its suit chameleon clothing behavior. On install, the module's
 * component set is added to the suit and the suit's own prototype becomes the selected look. On
 * removal, the look is reset and the granted components are revoked.
 */
using Content.Velrivo.Shared.ModSuits.Systems;
using Content.Shared.Clothing.Components;
using Content.Shared.Clothing.EntitySystems;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed class ModChameleonModuleSystem : EntitySystem
{
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly SharedChameleonClothingSystem _chameleon = default!;

    [SubscribeLocalEvent]
    private void OnInstalled(Entity<ModChameleonModuleComponent> ent, ref ModModuleInstalledEvent args)
    {
        // A suit that already has chameleon clothing, or has no prototype to show, is left alone
        // and Granted stays false.
        if (HasComp<ChameleonClothingComponent>(args.Suit) ||
            MetaData(args.Suit).EntityPrototype is not { } prototype)
        {
            return;
        }

        EntityManager.AddComponents(args.Suit, ent.Comp.Components, true);
        // Granted marks that this module added the components, so removal never strips a chameleon
        // component the suit had on its own.
        ent.Comp.Granted = true;
        _chameleon.SetSelectedPrototype(args.Suit, prototype.ID, true);
    }

    [SubscribeLocalEvent]
    private void OnRemoved(Entity<ModChameleonModuleComponent> ent, ref ModModuleRemovedEvent args)
    {
        // A module that granted nothing has nothing to take back.
        if (!ent.Comp.Granted)
            return;

        ent.Comp.Granted = false;

        if (TerminatingOrDeleted(args.Suit))
            return;

        // The look is reset to the suit's own prototype while the chameleon components still
        // exist, before they are revoked.
        if (MetaData(args.Suit).EntityPrototype is { } prototype)
            _chameleon.SetSelectedPrototype(args.Suit, prototype.ID, true);

        _modSuit.RevokeComponents(args.Suit, ent.Comp.Components);
    }
}
