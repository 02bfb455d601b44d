// Stand-in for the base game's eating and smoking: Content.Shared.Nutrition.
namespace Content.Shared.Nutrition
{
    /// <summary>Raised on food, a mob included, once it is eaten up; User is the eater.</summary>
    [ByRefEvent]
    public record struct FullyEatenEvent(EntityUid User);
}

namespace Content.Shared.Nutrition.Components
{
    /// <summary>Something smoked, such as a cigarette.</summary>
    [RegisterComponent]
    public sealed partial class SmokableComponent : Component;

    /// <summary>Raised on a smokable when it has burnt all it held.</summary>
    [ByRefEvent]
    public readonly record struct SmokableSolutionEmptyEvent;
}

namespace Content.Shared.Nutrition.Components
{
    /// <summary>Hungrier is lower: a threshold at or below Peckish is hungry.</summary>
    public enum HungerThreshold : byte
    {
        Dead,
        Starving,
        Peckish,
        Okay,
        Overfed,
    }

    /// <summary>Thirstier is lower.</summary>
    public enum ThirstThreshold : byte
    {
        Dead,
        Parched,
        Thirsty,
        Okay,
        OverHydrated,
    }

    /// <summary>How fed an entity is; the threshold follows the amount.</summary>
    [RegisterComponent]
    public sealed partial class HungerComponent : Component
    {
        [DataField]
        public float CurrentHunger = 100f;

        [ViewVariables]
        public HungerThreshold CurrentThreshold = HungerThreshold.Okay;
    }

    [RegisterComponent]
    public sealed partial class ThirstComponent : Component
    {
        [ViewVariables]
        public ThirstThreshold CurrentThirstThreshold = ThirstThreshold.Okay;
    }

    /// <summary>Something that can be eaten, with what it gives.</summary>
    [RegisterComponent]
    public sealed partial class EdibleComponent : Component
    {
        [DataField]
        public float Nutrition;

        [DataField]
        public float Hydration;
    }
}

namespace Content.Shared.Nutrition
{
    using Content.Shared.Chemistry.Components;
    using Content.Shared.DoAfter;

    /// <summary>Raised on the eater when a feeding do-after ends.</summary>
    [Serializable]
    public sealed partial class EatingDoAfterEvent : DoAfterEvent;

    /// <summary>Raised on the eater as the food's reagents go in.</summary>
    [ByRefEvent]
    public readonly record struct IngestingEvent(EntityUid Food, Solution Split, bool ForceFed);
}

namespace Content.Shared.Nutrition.EntitySystems
{
    using Content.Shared.Nutrition.Components;

    public sealed class HungerSystem : EntitySystem
    {
        /// <summary>Adds to the hunger and sets the threshold it falls in.</summary>
        public void ModifyHunger(EntityUid uid, float amount, HungerComponent? component = null)
        {
            if (!Resolve(uid, ref component, false))
                return;
            component.CurrentHunger = Math.Max(0f, component.CurrentHunger + amount);
            component.CurrentThreshold = component.CurrentHunger switch
            {
                > 150f => HungerThreshold.Overfed,
                > 50f => HungerThreshold.Okay,
                > 25f => HungerThreshold.Peckish,
                > 0f => HungerThreshold.Starving,
                _ => HungerThreshold.Dead,
            };
        }
    }

    public sealed class IngestionSystem : EntitySystem
    {
        [Dependency] private readonly HungerSystem _hunger = default!;

        public override void Initialize() => SubscribeLocalEvent<EdibleComponent, Content.Shared.Verbs.GetVerbsEvent<Content.Shared.Verbs.AlternativeVerb>>(OnGetVerbs);

        /// <summary>Eating is the food's alternative verb: the user is fed its nutrition and the food is used up.</summary>
        private void OnGetVerbs(EntityUid uid, EdibleComponent comp, Content.Shared.Verbs.GetVerbsEvent<Content.Shared.Verbs.AlternativeVerb> args)
        {
            var user = args.User;
            if (args.CanInteract && CanConsume(user, uid))
                args.Verbs.Add(new Content.Shared.Verbs.AlternativeVerb { Text = "food-system-verb-eat", Act = () => { _hunger.ModifyHunger(user, comp.Nutrition); QueueDel(uid); } });
        }

        /// <summary>Whether the eater could eat the food now: it is edible and the eater is not full up.</summary>
        public bool CanConsume(EntityUid user, EntityUid food) => CanConsume(user, user, food, out _);

        public bool CanConsume(EntityUid user, EntityUid target, EntityUid food, out bool hand)
        {
            hand = false;
            return HasComp<EdibleComponent>(food) && CompOrNull<HungerComponent>(target)?.CurrentThreshold != HungerThreshold.Overfed;
        }

        public float TotalNutrition(EntityUid food, EntityUid? eater = null) => CompOrNull<EdibleComponent>(food)?.Nutrition ?? 0f;

        public float TotalHydration(EntityUid food, EntityUid? eater = null) => CompOrNull<EdibleComponent>(food)?.Hydration ?? 0f;
    }
}
