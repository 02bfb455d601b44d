/*
 * Lets entities with a LimbGnawerComponent tear limbs off dead bodies through an alternative verb
 * and a do-after. When a body dies, the server gives it a GnawableCorpseComponent marker if it
 * still has an arm, leg, hand or foot, and the marker is removed when the body leaves the dead
 * state. The verb is offered only on marked, dead targets where PickPart finds a removable part.
 * When the do-after completes, the server checks death again, amputates a part it picks at that
 * moment, and recomputes the marker.
 */
using Content.Shared._Shitmed.Medical.Surgery.Wounds.Components;
using Content.Shared._Shitmed.Medical.Surgery.Wounds.Systems;
using Content.Shared.Body.Components;
using Content.Shared.Body.Part;
using Content.Shared.Body.Systems;
using Content.Shared.DoAfter;
using Content.Shared.Mobs;
using Content.Shared.Mobs.Systems;
using Content.Shared.Popups;
using Content.Shared.Verbs;
using Robust.Shared.Network;
using Robust.Shared.Random;

namespace Content.Velrivo.Shared.LimbGnawing;

public sealed class LimbGnawingSystem : EntitySystem
{
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly MobStateSystem _mobState = default!;
    [Dependency] private readonly SharedBodySystem _body = default!;
    [Dependency] private readonly SharedDoAfterSystem _doAfter = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly WoundSystem _wounds = default!;

    // No Head, the face is already gnawed off plus it's too complicated (for now, prob)
    private static readonly BodyPartType[] AllGnawable =
    {
        BodyPartType.Arm,
        BodyPartType.Leg,
        BodyPartType.Hand,
        BodyPartType.Foot,
    };

    public override void AutoSubscriptions()
    {
        base.AutoSubscriptions();

        SubscribeLocalEvent<BodyComponent, MobStateChangedEvent>(OnMobStateChanged);
        SubscribeLocalEvent<GnawableCorpseComponent, GetVerbsEvent<AlternativeVerb>>(OnGetVerbs);

        SubscribeLocalEvent<LimbGnawerComponent, LimbGnawDoAfterEvent>(OnDoAfter);
    }

    // Yes this is server only, cause all the relevant methods can only be called on the server
    [SubscribeLocalEvent]
    private void OnMobStateChanged(Entity<BodyComponent> ent, ref MobStateChangedEvent args)
    {
        // Body children and amputation are only handled on the server, so the client never adds or
        // removes the marker here.
        if (_net.IsClient)
            return;

        // Only transitions into or out of Dead matter. For example, Critical to Alive falls
        // through both branches and changes nothing.
        if (args.NewMobState == MobState.Dead)
            UpdateMarker(ent);
        else if (args.OldMobState == MobState.Dead)
            RemComp<GnawableCorpseComponent>(ent);
    }

    [SubscribeLocalEvent]
    private void OnGetVerbs(Entity<GnawableCorpseComponent> ent, ref GetVerbsEvent<AlternativeVerb> args)
    {
        // PickPart comes last, so the scan of body parts only runs once the cheaper checks have
        // passed.
        if (!args.CanAccess
        || !args.CanInteract
        || !TryComp<LimbGnawerComponent>(args.User, out var gnawer)
        || !_mobState.IsDead(ent)
        || PickPart(ent, gnawer) is null)
        {
            return;
        }

        // Copied into locals because the lambda cannot capture the ref parameter args.
        var user = args.User;
        var target = ent.Owner;
        args.Verbs.Add(new AlternativeVerb
        {
            Text = Loc.GetString("limb-gnaw-verb"),
            Priority = 10,
            Act = () => StartGnaw(user, gnawer, target),
        });
    }

    private void StartGnaw(EntityUid user, LimbGnawerComponent gnawer, EntityUid target)
    {
        // The event is raised on the user, so OnDoAfter receives it through the user's
        // LimbGnawerComponent.
        var args = new DoAfterArgs(EntityManager, user, gnawer.Delay, new LimbGnawDoAfterEvent(), user, target)
        {
            BreakOnMove = true,
            BreakOnDamage = true,
            NeedHand = false,
        };
        if (!_doAfter.TryStartDoAfter(args))
            return;

        // Don't predict the finish popup, the server picks the actual limb and client may pick a different one
        _popup.PopupPredicted(Loc.GetString("limb-gnaw-start", ("user", user), ("target", target)),
            user, user, PopupType.Small);
    }

    [SubscribeLocalEvent]
    private void OnDoAfter(Entity<LimbGnawerComponent> ent, ref LimbGnawDoAfterEvent args)
    {
        // Skips repeat handling and cancelled or targetless do-afters.
        if (args.Handled || args.Cancelled || args.Target is not { } target)
            return;

        // Set before the client returns, so the predicted side also treats the event as consumed.
        args.Handled = true;

        // prediction does things here, and might disagree about servability changing on limb switching
        if (_net.IsClient || !_mobState.IsDead(target))
            return;

        // The part is picked again here, so it may differ from whatever made the verb visible. A
        // part without a parent woundable is left alone.
        if (PickPart(target, ent.Comp) is not { } part
        || !TryComp<WoundableComponent>(part, out var woundable)
        || woundable.ParentWoundable is not { } parent)
        {
            return;
        }

        _wounds.AmputateWoundableSafely(parent, part, woundable);

        _popup.PopupEntity(Loc.GetString("limb-gnaw-finish", ("user", ent.Owner), ("part", part)), ent, PopupType.MediumCaution);
        // Drops the marker once the last arm, leg, hand or foot is gone.
        UpdateMarker(target);
    }

    private void UpdateMarker(EntityUid body)
    {
        var hasGnawablePart = false;
        // Checks against AllGnawable rather than any gnawer's PartTypes. A corpse can stay marked
        // even if a given gnawer removes nothing from it, and PickPart then hides the verb.
        foreach (var (_, part) in _body.GetBodyChildren(body))
        {
            if (!AllGnawable.Contains(part.PartType))
                continue;

            hasGnawablePart = true;
            break;
        }

        if (hasGnawablePart)
            EnsureComp<GnawableCorpseComponent>(body);
        else
            RemComp<GnawableCorpseComponent>(body);
    }

    /// <summary>
    /// Walks PartTypes in order and returns a random removable part of the first type that has any.
    /// With the default list, two removable hands mean one hand is picked even if feet remain. Feet
    /// are only considered when no hand is removable.
    /// </summary>
    private EntityUid? PickPart(EntityUid body, LimbGnawerComponent gnawer)
    {
        List<EntityUid> options = new();
        foreach (var type in gnawer.PartTypes)
        {
            foreach (var (uid, part) in _body.GetBodyChildren(body))
            {
                if (part.PartType == type
                && TryComp<WoundableComponent>(uid, out var wound)
                && wound.CanRemove)
                {
                    options.Add(uid);
                }
            }

            if (options.Count > 0)
                return _random.Pick(options);
        }

        // Returns null when no listed type has a removable part, which hides the verb and makes
        // the do-after do nothing.
        return null;
    }
}
