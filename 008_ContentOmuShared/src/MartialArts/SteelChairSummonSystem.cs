/*
 * Grants a summon action from an entity carrying the component and, when it is used, puts one
 * tracked folding chair into the performer's hand. The checks run on both client and server, so a
 * refused summon shows a client popup. Only the server reuses or spawns the chair, folds it and
 * hands it over. The component's Chair field links one summon to the next.
 */
using Content.Velrivo.Shared.MartialArts.Events;
using Content.Shared.Actions;
using Content.Shared.Foldable;
using Content.Shared.Hands.Components;
using Content.Shared.Hands.EntitySystems;
using Content.Shared.Popups;
using Robust.Shared.Network;
using Robust.Shared.Prototypes;
using Robust.Shared.GameObjects;

namespace Content.Omu.Shared.MartialArts;

public sealed class SteelChairSummonSystem : EntitySystem
{
    [Dependency] private readonly FoldableSystem _foldable = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly SharedHandsSystem _hands = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<SteelChairSummonComponent, GetItemActionsEvent>(OnGetActions);
        SubscribeLocalEvent<SteelChairSummonComponent, SummonSteelChairActionEvent>(OnSummon);
    }

    private void OnGetActions(Entity<SteelChairSummonComponent> ent, ref GetItemActionsEvent args)
    {
        // Offers the action only when the item is not being held in a hand.
        if (!args.InHands)
            args.AddAction(ref ent.Comp.ActionEntity, ent.Comp.Action);
    }

    private void OnSummon(Entity<SteelChairSummonComponent> ent, ref SummonSteelChairActionEvent args)
    {
        var performer = args.Performer;
        if (!TryComp<HandsComponent>(performer, out var hands) || hands.Hands.Count == 0)
            return;

        // A held chair is also within range, so this check has to come before the distance check
        // or the too-close message would show instead.
        if (ent.Comp.Chair is { } existingChair &&
            Exists(existingChair) &&
            _hands.IsHolding((performer, hands), existingChair, out _))
        {
            _popup.PopupClient(Loc.GetString("steel-chair-already-holding"), performer, performer);
            return;
        }

        // With the default of 20, a chair 5 units away is refused, while one 25 units away is
        // recalled into the hand below.
        if (ent.Comp.Chair is { } chairToCheck &&
            Exists(chairToCheck) &&
            _transform.InRange(chairToCheck, performer, ent.Comp.MinSummonDistance))
        {
            _popup.PopupClient(Loc.GetString("steel-chair-too-close"), performer, performer);
            return;
        }

        if (!_hands.TryGetEmptyHand((performer, hands), out _))
        {
            _popup.PopupClient(Loc.GetString("steel-chair-hands-full"), performer, performer);
            return;
        }

        // Set on both sides once every check has passed; everything after this runs only on the
        // server.
        args.Handled = true;

        if (!_net.IsServer)
            return;

        EntityUid chair;
        // Reuses the existing chair wherever it lies unless it is gone or being deleted. Only a
        // fresh spawn records the new chair, dirties the component and raises the catchphrase
        // event.
        if (ent.Comp.Chair is { } existingServerChair && !TerminatingOrDeleted(existingServerChair))
        {
            chair = existingServerChair;
        }
        else
        {
            chair = Spawn(ent.Comp.ChairPrototype, Transform(performer).Coordinates);
            ent.Comp.Chair = chair;
            Dirty(ent);

            RaiseLocalEvent(performer, new WrestlingCatchphraseEvent(Loc.GetString(ent.Comp.SummonShout)));
        }

        if (TryComp<FoldableComponent>(chair, out var foldable) &&
            !foldable.IsFolded)
        {
            _foldable.TrySetFolded(chair, foldable, true, performer);
        }

        // The pickup result is not checked, so if the pickup fails the chair stays where it was,
        // or where it was spawned under the performer.
        _hands.TryPickupAnyHand(performer, chair, true, false, true);
    }
}
