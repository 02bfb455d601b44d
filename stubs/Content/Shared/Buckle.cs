// Stand-in for the base game's buckling: Content.Shared.Buckle (who is strapped to what).
namespace Content.Shared.Buckle
{
    using Content.Shared.Buckle.Components;

    public sealed class SharedBuckleSystem : EntitySystem
    {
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
