// Stand-in for the base game's buckling: Content.Shared.Buckle (who is strapped to what).
namespace Content.Shared.Buckle
{
    using Content.Shared.Buckle.Components;

    public sealed class SharedBuckleSystem : EntitySystem
    {
        public override void Initialize() => SubscribeLocalEvent<StrapComponent, Content.Shared.Interaction.InteractHandEvent>(OnStrapInteractHand);

        /// <summary>A bare-hand click on a seat buckles the user into it.</summary>
        private void OnStrapInteractHand(EntityUid uid, StrapComponent strap, Content.Shared.Interaction.InteractHandEvent args)
        {
            if (args.Handled || !TryComp<BuckleComponent>(args.User, out var buckle) || buckle.Buckled)
                return;
            // No range, strap capacity or whitelist is checked before buckling in this stub,
            // unlike the game's buckle system, and the user is not moved onto the strap.
            strap.BuckledEntities.Add(args.User);
            (buckle.Buckled, buckle.BuckledTo, args.Handled) = (true, uid, true);
        }

        public bool IsBuckled(EntityUid uid, BuckleComponent? component = null)
            => Resolve(uid, ref component, false) && component.Buckled;

        public bool TryUnbuckle(EntityUid buckleUid, EntityUid? user, bool popup = true, BuckleComponent? buckleComp = null)
        {
            if (!Resolve(buckleUid, ref buckleComp, false) || buckleComp.BuckledTo is not { } strap)
                return false;
            if (TryComp<StrapComponent>(strap, out var strapComp))
                strapComp.BuckledEntities.Remove(buckleUid);
            buckleComp.BuckledTo = null;
            buckleComp.Buckled = false;
            return true;
        }
    }
}
