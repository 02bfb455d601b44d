// Stand-in for the base game's sleeping and cryostorage: Content.Shared.Bed.
using Robust.Shared.Prototypes;

namespace Content.Shared.Bed.Sleep
{
    /// <summary>Raised on an entity about to fall asleep; cancelling keeps it awake.</summary>
    [ByRefEvent]
    public record struct TryingToSleepEvent(EntityUid uid, bool Cancelled = false);

    /// <summary>Asleep.</summary>
    [RegisterComponent]
    public sealed partial class SleepingComponent : Component;

    public sealed class SleepingSystem : EntitySystem
    {
        public override void Initialize() => SubscribeLocalEvent<SleepingComponent, Content.Shared.Interaction.InteractHandEvent>((uid, _, args) => args.Handled = TryWaking(uid, user: args.User));

        /// <summary>Falls asleep unless something keeps it awake.</summary>
        public bool TrySleeping(Entity<Content.Shared.Mobs.Components.MobStateComponent?> ent)
        {
            var attempt = new TryingToSleepEvent(ent);
            RaiseLocalEvent(ent, ref attempt);
            if (attempt.Cancelled)
                return false;
            EnsureComp<SleepingComponent>(ent);
            return true;
        }

        public bool TryWaking(Entity<SleepingComponent?> ent, bool force = false, EntityUid? user = null)
        {
            if (!Resolve(ent, ref ent.Comp, false))
                return false;
            RemComp<SleepingComponent>(ent);
            return true;
        }

        /// <summary>The status effect that holds someone asleep against their will.</summary>
        public static readonly EntProtoId StatusEffectForcedSleeping = "StatusEffectForcedSleeping";
    }
}

namespace Content.Shared.Bed.Cryostorage
{
    [RegisterComponent]
    public sealed partial class CanEnterCryostorageComponent : Component;

    /// <summary>Someone put away in cryostorage.</summary>
    [RegisterComponent]
    public sealed partial class CryostorageContainedComponent : Component;
}
