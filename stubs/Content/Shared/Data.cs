// Stand-in for base-game data types 011 only names in its own data: silicon laws, radio channels, emotes, decals, status icons, step triggers, atmos gases, alerts, spells, triggers, throwing, cuffs, fire, crayons.
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;

namespace Content.Shared.Silicons.Laws
{
    [DataDefinition, Serializable]
    public sealed partial class SiliconLaw
    {
        [DataField(required: true)] public string LawString = "";
        [DataField] public int Order;
    }
}

namespace Content.Shared.Radio
{
    [Prototype]
    public sealed class RadioChannelPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Chat.Prototypes
{
    [Prototype]
    public sealed class EmotePrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Decals
{
    [DataDefinition, Serializable]
    public sealed partial class Decal
    {
        [DataField] public string Id = "";
        [DataField] public Color? Color;
    }

    /// <summary>A floor drawing; tags say which tools may draw it.</summary>
    [Prototype("decal")]
    public sealed partial class DecalPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
        [DataField] public List<string> Tags = new();
    }
}

namespace Content.Shared.StatusIcon
{
    [Prototype]
    public sealed class FactionIconPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }

    [Prototype]
    public sealed class JobIconPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.StepTrigger.Prototypes
{
    [Prototype]
    public sealed class StepTriggerTypePrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }

    [DataDefinition, Serializable]
    public sealed partial class StepTriggerGroup
    {
        [DataField] public List<ProtoId<StepTriggerTypePrototype>>? Types;
    }
}

namespace Content.Shared.Atmos
{
    public enum Gas : sbyte
    {
        Oxygen,
        Nitrogen,
        CarbonDioxide,
        Plasma,
        Tritium,
        WaterVapor,
        Ammonia,
        NitrousOxide,
        Frezon,
    }
}

namespace Content.Shared.Atmos.Components
{
    [RegisterComponent]
    public sealed partial class FlammableComponent : Component
    {
        [DataField] public bool OnFire;
    }
}

namespace Content.Shared.Cuffs.Components
{
    [RegisterComponent]
    public sealed partial class CuffableComponent : Component
    {
        public const string Container = "cuffable";

        public int CuffedHandCount;
    }
}

namespace Content.Shared.Crayon
{
    [RegisterComponent]
    public sealed partial class CrayonComponent : Component
    {
        [DataField] public Color Color = Color.White;
        [DataField] public bool SelectableColor;

        /// <summary>The drawing it makes next.</summary>
        [DataField] public string SelectedState = "";
    }

    [Serializable]
    public enum CrayonUiKey : byte
    {
        Key,
    }

    /// <summary>Sent from the crayon's window to pick what it draws.</summary>
    public sealed class CrayonSelectMessage(string state) : BoundUserInterfaceMessage
    {
        public readonly string State = state;
    }

    /// <summary>Takes the drawing picked in the crayon's window.</summary>
    public sealed class CrayonSystem : EntitySystem
    {
        public override void Initialize()
        {
            base.Initialize();
            Subs.BuiEvents<CrayonComponent>(CrayonUiKey.Key, subs => subs.Event<CrayonSelectMessage>(OnSelect));
        }

        /// <summary>
        /// Takes whatever state the message carries. The real system only accepts a decal prototype
        /// tagged for crayons.
        /// </summary>
        private void OnSelect(Entity<CrayonComponent> ent, ref CrayonSelectMessage args) => ent.Comp.SelectedState = args.State;
    }
}

namespace Content.Shared.Alert
{
    [ImplicitDataDefinitionForInheritors]
    public abstract partial class BaseAlertEvent : HandledEntityEventArgs
    {
        public EntityUid User;
    }
}

namespace Content.Shared.Magic.Events
{
    public abstract partial class ProjectileSpellEvent : Content.Shared.Actions.WorldTargetActionEvent
    {
        [DataField] public EntProtoId Prototype;
    }

    /// <summary>Raised on a spell's action before it is cast; cancelling stops the cast.</summary>
    [ByRefEvent]
    public record struct BeforeCastSpellEvent(EntityUid Performer)
    {
        public bool Cancelled;
    }
}

namespace Content.Shared.Trigger.Components.Effects
{
    /// <summary>Does something to an entity when its trigger fires.</summary>
    public abstract partial class BaseXOnTriggerComponent : Component
    {
        [DataField] public bool TargetUser;
    }

    /// <summary>Explodes when triggered.</summary>
    [RegisterComponent]
    public sealed partial class ExplodeOnTriggerComponent : Component;
}

namespace Content.Shared.Throwing
{
    public enum ThrowingUnanchorStrength : byte
    {
        None,
        Unanchorable,
        All,
    }
}

namespace Content.Shared.Item { internal static class NamespaceMarker; }
namespace Content.Shared.Tag { internal static class NamespaceMarker; }
namespace Content.Shared.Destructible { internal static class NamespaceMarker; }
namespace Content.Shared.IdentityManagement { internal static class NamespaceMarker; }

namespace Content.Shared.Cuffs
{
    using Content.Shared.Cuffs.Components;

    /// <summary>Cuffs are entities in the cuffable's cuff container; the last one put on comes off first.</summary>
    public sealed class SharedCuffableSystem : EntitySystem
    {
        [Dependency] private readonly Robust.Shared.Containers.SharedContainerSystem _container = default!;

        /// <summary>
        /// Ignores requireFullyCuffed and counts any cuffed hand. In the real check, setting that
        /// flag means every hand must be cuffed.
        /// </summary>
        public bool IsCuffed(Entity<CuffableComponent> ent, bool requireFullyCuffed = true)
            => ent.Comp.CuffedHandCount > 0;

        public bool TryGetLastCuff(Entity<CuffableComponent?> ent, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out EntityUid? cuff)
        {
            cuff = null;
            if (!Resolve(ent, ref ent.Comp) || !_container.TryGetContainer(ent, CuffableComponent.Container, out var container) || container.ContainedEntities.Count == 0)
                return false;
            cuff = container.ContainedEntities[^1];
            return true;
        }

        public void Uncuff(EntityUid target, EntityUid? user, EntityUid cuffsToRemove, CuffableComponent? cuffable = null)
        {
            if (!Resolve(target, ref cuffable) || !_container.TryGetContainer(target, CuffableComponent.Container, out var container))
                return;
            if (_container.Remove(cuffsToRemove, container))
                cuffable.CuffedHandCount = Math.Max(0, cuffable.CuffedHandCount - 2);
        }
    }
}
