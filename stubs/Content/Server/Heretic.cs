// Stand-in for the base game's server heretics: Content.Server.Heretic.EntitySystems. An ascension marks the heretic ascended.
using Content.Shared.Heretic;

namespace Content.Server.Heretic.EntitySystems;

public sealed class HereticSystem : EntitySystem
{
    public override void Initialize()
    {
        SubscribeLocalEvent<HereticComponent, EventHereticAscension>((Entity<HereticComponent> ent, ref EventHereticAscension _) => ent.Comp.Ascended = true);
    }
}
