/*
 * Handles a slaughter demon's devour attempt on a humanoid and runs after SlaughterDevourSystem's
 * handler. A non-silicon target whose body prototype has a heart slot loses its heart organs; any
 * other target loses its hands and feet. If that set of parts is already empty, the attempt is
 * cancelled with a popup to the devourer. Only the server removes parts and shows the result
 * popups; the client only marks the event handled.
 */
using System.Linq;
using Content.Velrivo.Shared.SlaughterDemon;
using Content.Velrivo.Shared.SlaughterDemon.Systems;
using Content.Shared._EinsteinEngines.Silicon.Components;
using Content.Shared._Shitmed.Body.Organ;
using Content.Shared._Shitmed.Medical.Surgery.Wounds.Components;
using Content.Shared._Shitmed.Medical.Surgery.Wounds.Systems;
using Content.Shared.Body.Components;
using Content.Shared.Body.Part;
using Content.Shared.Body.Systems;
using Content.Shared.Humanoid;
using Content.Shared.Popups;
using Robust.Shared.GameObjects;
using Robust.Shared.Network;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;

namespace Content.Omu.Shared.SlaughterDemon;

public sealed class SlaughterDevourBodySystem : EntitySystem
{
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly IPrototypeManager _proto = default!;
    [Dependency] private readonly SharedBodySystem _body = default!;
    [Dependency] private readonly SharedPopupSystem _popup = default!;
    [Dependency] private readonly WoundSystem _wound = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<HumanoidAppearanceComponent, SlaughterDevourAttemptEvent>(OnDevourAttempt,
            after: [typeof(SlaughterDevourSystem)]);
    }

    private void OnDevourAttempt(Entity<HumanoidAppearanceComponent> ent, ref SlaughterDevourAttemptEvent args)
    {
        // Skips events that are already decided, devourers that are not slaughter demons or have
        // IsLaughter set, and targets without a body.
        if (args.Handled ||
            args.Cancelled ||
            !TryComp<SlaughterDemonComponent>(args.Devourer, out var demon) || demon.IsLaughter ||
            !TryComp<BodyComponent>(ent, out var body))
            return;

        // hasHeart comes from the body prototype, not from the organs present now. A humanoid
        // whose heart was already taken still counts as having one, so a second devour finds no
        // heart organs and is cancelled instead of moving on to the limbs.
        var hasHeart = !HasComp<SiliconComponent>(ent) &&
                       body.Prototype is { } protoId &&
                       _proto.Index(protoId).Slots.Values.Any(slot => slot.Organs.ContainsKey("heart"));

        var heartOrgans = _body.GetBodyOrganEntityComps<HeartComponent>((ent, body));
        var limbs = _body.GetBodyChildrenOfType(ent, BodyPartType.Hand, body)
            .Concat(_body.GetBodyChildrenOfType(ent, BodyPartType.Foot, body))
            .ToList();

        if (hasHeart ? heartOrgans.Count == 0 : limbs.Count == 0)
        {
            // This popup is shown only to the devourer.
            _popup.PopupEntity(Loc.GetString("slaughter-devour-nothing-left"), ent, args.Devourer, PopupType.Small);
            args.Cancelled = true;
            return;
        }

        args.Handled = true;

        // The client stops here after setting Handled.
        if (_net.IsClient)
            return;

        if (hasHeart)
        {
            foreach (var organ in heartOrgans)
            {
                // Each heart is removed from the body before it is queued for deletion.
                _body.RemoveOrgan(organ.Owner, organ.Comp2);
                QueueDel(organ.Owner);
            }

            _popup.PopupEntity(Loc.GetString("slaughter-devour-heart-self"), ent, ent, PopupType.LargeCaution);
            // PvsExcept leaves out the victim, who gets only the message shown to itself.
            _popup.PopupEntity(
                Loc.GetString("slaughter-devour-heart-others",
                    ("demon", args.Devourer),
                    ("target", ent)),
                ent, Filter.PvsExcept(ent),
                true,
                PopupType.MediumCaution);
        }
        else
        {
            foreach (var (limbId, limbPart) in limbs)
            {
                // A hand or foot with no parent woundable is left attached.
                if (TryComp<WoundableComponent>(limbId, out var limbWoundable) &&
                    limbWoundable.ParentWoundable != null)
                {
                    _wound.AmputateWoundable(limbWoundable.ParentWoundable.Value,
                        limbId,
                        limbWoundable);
                }
            }

            _popup.PopupEntity(Loc.GetString("slaughter-devour-limbs-self"), ent, ent, PopupType.LargeCaution);
            _popup.PopupEntity(
                Loc.GetString("slaughter-devour-limbs-others",
                    ("demon", args.Devourer),
                    ("target", ent)),
                ent, Filter.PvsExcept(ent),
                true,
                PopupType.MediumCaution);
        }
    }
}
