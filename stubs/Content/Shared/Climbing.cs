// Stand-in for the base game's climbing: Content.Shared.Climbing (what can be climbed, and climbing it by its alternative verb).
namespace Content.Shared.Climbing.Systems
{
    public sealed class ClimbSystem : EntitySystem
    {
        public override void Initialize() => SubscribeLocalEvent<Content.Shared.Climbing.Components.ClimbableComponent, Content.Shared.Verbs.GetVerbsEvent<Content.Shared.Verbs.AlternativeVerb>>(OnGetVerbs);

        /// <summary>Climbing is the climbable's alternative verb: it puts the user on top, where the climbable stands.</summary>
        private void OnGetVerbs(EntityUid uid, Content.Shared.Climbing.Components.ClimbableComponent comp, Content.Shared.Verbs.GetVerbsEvent<Content.Shared.Verbs.AlternativeVerb> args)
        {
            var user = args.User;
            if (args.CanInteract && user != uid)
                args.Verbs.Add(new Content.Shared.Verbs.AlternativeVerb { Text = "comp-climbable-verb-climb", Act = () => EntityManager.System<SharedTransformSystem>().SetCoordinates(user, Transform(uid).Coordinates) });
        }
    }
}

namespace Content.Shared.Climbing.Components
{
    /// <summary>Something that can be climbed onto, such as a table.</summary>
    [RegisterComponent]
    public sealed partial class ClimbableComponent : Component;
}
