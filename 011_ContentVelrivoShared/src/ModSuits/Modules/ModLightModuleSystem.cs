/*
 * Turns on a point light on the suit part named by the module's Slot while the module is active,
 * and turns it off on deactivation. If that part has no light, activation creates one with radius
 * 5 and energy 3. It then applies whatever radius, energy and colour the module component sets.
 * Deactivation only disables the light and leaves the component in place.
 */
using Content.Velrivo.Shared.ModSuits.Components;
using Content.Velrivo.Shared.ModSuits.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Adds a point light to a modsuit part for as long as the module stays activated.
/// </summary>
public sealed class ModLightModuleSystem : EntitySystem
{
    [Dependency] private readonly ModSuitSystem _modSuit = default!;
    [Dependency] private readonly SharedPointLightSystem _light = default!;

    /// <summary>
    /// Only overrides set on the module are applied, so unset values keep the defaults or the
    /// light's existing settings.
    /// </summary>
    private void OnActivated(Entity<ModLightModuleComponent> ent, ref ModModuleActivatedEvent args)
    {
        if (GetLightTarget(ent, args.Suit) is not { } target)
            return;

        if (!_light.TryGetLight(target, out var light))
        {
            light = _light.EnsureLight(target);
            _light.SetRadius(target, 5f, light: light);
            _light.SetEnergy(target, 3f, light);
        }

        if (ent.Comp.Radius is { } radius)
            _light.SetRadius(target, radius, light: light);

        if (ent.Comp.Energy is { } energy)
            _light.SetEnergy(target, energy, light);

        if (ent.Comp.Color is { } color)
            _light.SetColor(target, color, light);

        _light.SetEnabled(target, true, light: light);
    }

    private void OnDeactivated(Entity<ModLightModuleComponent> ent, ref ModModuleDeactivatedEvent args)
    {
        if (GetLightTarget(ent, args.Suit) is not { } target
            || !_light.TryGetLight(target, out var light))
        {
            return;
        }

        _light.SetEnabled(target, false, light: light);
    }

    /// <summary>
    /// Returns null when the suit has no ModSuitComponent or GetPart returns null, and both
    /// handlers then do nothing.
    /// </summary>
    private EntityUid? GetLightTarget(Entity<ModLightModuleComponent> ent, EntityUid suit)
    {
        if (!TryComp(suit, out ModSuitComponent? component))
            return null;

        return _modSuit.GetPart((suit, component), ent.Comp.Slot);
    }

    public override void AutoSubscriptions()
    {
        base.AutoSubscriptions();

        SubscribeLocalEvent<ModLightModuleComponent, ModModuleActivatedEvent>(OnActivated);
        SubscribeLocalEvent<ModLightModuleComponent, ModModuleDeactivatedEvent>(OnDeactivated);
    }
}
