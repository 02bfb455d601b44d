// Stand-in for the base game's actions: Content.Shared.Actions. An action is an entity spawned from its prototype.
using System.Collections.Immutable;
using Content.Shared.Inventory.Events;
using Robust.Shared.Map;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;

namespace Content.Shared.Actions
{
    /// <summary>Raised on the performer when an action is used.</summary>
    [ImplicitDataDefinitionForInheritors]
    public abstract partial class BaseActionEvent : HandledEntityEventArgs
    {
        public EntityUid Performer;
        public EntityUid Action;

        protected BaseActionEvent() { }

        // The members generated serialization code calls on its base; the base has no data fields to copy or read.
        protected BaseActionEvent(ISerializationGeneratedCopy _, BaseActionEvent source, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
        protected BaseActionEvent(ISerializationGeneratedRead _, MappingDataNode node, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
        /// <summary>
        /// Instantiate makes a fresh default instance of the runtime type, while the Copy, Read,
        /// Write, Validate and GetFieldDefinitions members here do nothing and AreEqual compares
        /// only types, so two events of one type always count as equal. In the game, generated
        /// serialization code reads, writes, copies and compares each data field.
        /// </summary>
        public virtual BaseActionEvent Instantiate() => (BaseActionEvent) Activator.CreateInstance(GetType())!;
        public virtual void Copy(ref BaseActionEvent target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null) { }
        public virtual void Copy(ref object target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null) { }
        public static void Read(ref BaseActionEvent target, MappingDataNode node, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
        public static void Write(BaseActionEvent obj, MappingDataNode mapping, ISerializationManager serialization, ISerializationContext? context, bool alwaysWrite, ImmutableDictionary<string, object?>? defaultValues) { }
        public static bool AreEqual(BaseActionEvent left, BaseActionEvent right, ISerializationManager serialization, ISerializationContext? context = null) => left.GetType() == right.GetType();
        public static void Validate(Dictionary<string, ValidationNode> nodes, MappingDataNode node, ISerializationManager serialization, ISerializationContext? context = null) { }
        public static void GetFieldDefinitions(BaseActionEvent? instance, List<DataFieldDefinition> fields, string[]? fieldsParsed = null) { }
    }

    public abstract partial class InstantActionEvent : BaseActionEvent
    {
        protected InstantActionEvent() { }
        protected InstantActionEvent(ISerializationGeneratedCopy _, InstantActionEvent source, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(_, source, serialization, hookCtx, context) { }
        protected InstantActionEvent(ISerializationGeneratedRead _, MappingDataNode node, ISerializationManager? serialization, SerializationHookContext hookCtx, ISerializationContext? context) : base(_, node, serialization, hookCtx, context) { }
        public override InstantActionEvent Instantiate() => (InstantActionEvent) Activator.CreateInstance(GetType())!;
        public virtual void Copy(ref InstantActionEvent target, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context = null) { }
        public static void Read(ref InstantActionEvent target, MappingDataNode node, ISerializationManager serialization, SerializationHookContext hookCtx, ISerializationContext? context) { }
        public static void Write(InstantActionEvent obj, MappingDataNode mapping, ISerializationManager serialization, ISerializationContext? context, bool alwaysWrite, ImmutableDictionary<string, object?>? defaultValues) { }
        public static bool AreEqual(InstantActionEvent left, InstantActionEvent right, ISerializationManager serialization, ISerializationContext? context = null) => left.GetType() == right.GetType();
        public static void Validate(Dictionary<string, ValidationNode> nodes, MappingDataNode node, ISerializationManager serialization, ISerializationContext? context = null) { }
        public static void GetFieldDefinitions(InstantActionEvent? instance, List<DataFieldDefinition> fields, string[]? fieldsParsed = null) { }
    }

    public abstract partial class EntityTargetActionEvent : BaseActionEvent
    {
        public EntityUid Target;
    }

    public abstract partial class WorldTargetActionEvent : BaseActionEvent
    {
        public EntityCoordinates Target;
        public EntityUid? Entity;
    }


    /// <summary>Raised on an item to ask which actions it gives the one who holds or wears it.</summary>
    public sealed class GetItemActionsEvent(SharedActionsSystem actions, EntityUid provider, EntityUid user, bool inHands, Content.Shared.Inventory.SlotFlags? slotFlags = null) : EntityEventArgs
    {
        /// <summary>The flags of the slot the item is worn in; null when held.</summary>
        public readonly Content.Shared.Inventory.SlotFlags? SlotFlags = slotFlags;

        /// <summary>Offers an action that already exists.</summary>
        public void AddAction(EntityUid? actionId)
        {
            if (actionId is { } action)
                Actions.Add(action);
        }

        public readonly EntityUid Provider = provider;
        public readonly EntityUid User = user;
        public readonly bool InHands = inHands;
        public readonly List<EntityUid> Actions = new();

        /// <summary>Spawns the action unless it still exists, and offers it.</summary>
        public void AddAction(ref EntityUid? actionId, EntProtoId prototypeId)
        {
            actionId = actions.EnsureAction(Provider, actionId, prototypeId);
            Actions.Add(actionId.Value);
        }
    }

    [RegisterComponent]
    public sealed partial class ActionComponent : Component
    {
        /// <summary>The entity that provides the action; its event is raised there.</summary>
        [ViewVariables]
        public EntityUid? Container;

        /// <summary>The entity that has been granted the action.</summary>
        [ViewVariables]
        public EntityUid? AttachedEntity;

        [ViewVariables]
        public bool Toggled;

        [ViewVariables]
        public (TimeSpan Start, TimeSpan End)? Cooldown;

        [ViewVariables]
        public EntityUid? EntityIcon;
    }

    [RegisterComponent]
    public sealed partial class InstantActionComponent : Component
    {
        [DataField]
        public InstantActionEvent? Event;
    }

    [RegisterComponent]
    public sealed partial class WorldTargetActionComponent : Component
    {
        [DataField]
        public WorldTargetActionEvent? Event;
    }

    [RegisterComponent]
    public sealed partial class ActionsComponent : Component
    {
        [ViewVariables]
        public readonly HashSet<EntityUid> Actions = new();
    }

    public class SharedActionsSystem : EntitySystem
    {
        [Dependency] private readonly Robust.Shared.Timing.IGameTiming _timing = default!;
        [Dependency] private readonly IPrototypeManager _proto = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<GotEquippedEvent>(OnEquipped);
            SubscribeLocalEvent<GotUnequippedEvent>(OnUnequipped);
        }

        /// <summary>What the item provided goes with it.</summary>
        private void OnUnequipped(GotUnequippedEvent args)
        {
            if (!TryComp(args.Equipee, out ActionsComponent? actions))
                return;
            foreach (var action in actions.Actions.ToList())
            {
                if (TryComp(action, out ActionComponent? comp) && comp.Container == args.Equipment)
                    RemoveProvidedAction(args.Equipee, args.Equipment, action);
            }
        }

        private void OnEquipped(GotEquippedEvent args)
        {
            Content.Shared.Inventory.SlotFlags? flags = TryComp(args.Equipee, out Content.Shared.Inventory.InventoryComponent? inv)
                ? inv.Slots.Find(s => s.Name == args.Slot)?.SlotFlags : null;
            var ev = new GetItemActionsEvent(this, args.Equipment, args.Equipee, false, flags);
            RaiseLocalEvent(args.Equipment, ev);
            var actions = EnsureComp<ActionsComponent>(args.Equipee);
            foreach (var action in ev.Actions)
            {
                Comp<ActionComponent>(action).AttachedEntity = args.Equipee;
                actions.Actions.Add(action);
            }
        }

        public EntityUid EnsureAction(EntityUid container, EntityUid? actionId, EntProtoId prototypeId)
        {
            if (actionId is { } existing && Exists(existing))
                return existing;
            // The new action only records its provider in Container; it is not put into a
            // container on the provider, unlike the game's action container system, which stores
            // provided actions in a container on the providing entity.
            var action = Spawn(prototypeId);
            EnsureComp<ActionComponent>(action).Container = container;
            return action;
        }

        /// <summary>Spawns an action from its prototype and grants it to the performer, who provides it.</summary>
        public EntityUid? AddAction(EntityUid performer, EntProtoId prototype, EntityUid container = default)
        {
            if (!_proto.HasIndex<EntityPrototype>(prototype))
                return null;
            var action = Spawn(prototype);
            AddAction(performer, action, container.Valid ? container : performer);
            return action;
        }

        /// <summary>The actions granted to the entity.</summary>
        public IEnumerable<Entity<ActionComponent>> GetActions(EntityUid holderId)
        {
            if (!TryComp(holderId, out ActionsComponent? actions))
                yield break;
            foreach (var action in actions.Actions)
            {
                if (TryComp(action, out ActionComponent? comp))
                    yield return (action, comp);
            }
        }

        /// <summary>The event the action raises.</summary>
        public BaseActionEvent? GetEvent(EntityUid uid)
            => (BaseActionEvent?) CompOrNull<InstantActionComponent>(uid)?.Event
               ?? (BaseActionEvent?) CompOrNull<Content.Shared.Actions.Components.EntityTargetActionComponent>(uid)?.Event
               ?? CompOrNull<WorldTargetActionComponent>(uid)?.Event;

        /// <summary>Off cooldown.</summary>
        public bool ValidAction(Entity<ActionComponent> ent, bool canReach = true)
            => ent.Comp.Cooldown is not { } cooldown || cooldown.End <= _timing.CurTime;

        private bool InReach(EntityUid user, EntityCoordinates target, EntityUid action)
        {
            var range = CompOrNull<Content.Shared.Actions.Components.TargetActionComponent>(action)?.Range ?? 1f;
            // Reach here is only a distance check between the user's coordinates and the target,
            // using Range or 1 when there is no TargetActionComponent. The game's target
            // validation also applies the action's targeting rules and access checks.
            return EntityManager.System<SharedTransformSystem>().InRange(Transform(user).Coordinates, target, range);
        }

        public bool ValidateWorldTarget(EntityUid user, EntityCoordinates target, Entity<WorldTargetActionComponent> ent)
            => InReach(user, target, ent);

        public bool ValidateEntityTarget(EntityUid user, EntityUid target, Entity<Content.Shared.Actions.Components.EntityTargetActionComponent> ent)
            => InReach(user, Transform(target).Coordinates, ent);

        /// <summary>Aims the action's event at the target.</summary>
        public bool SetEventTarget(EntityUid uid, EntityUid target)
        {
            switch (GetEvent(uid))
            {
                case EntityTargetActionEvent entity:
                    entity.Target = target;
                    return true;
                case WorldTargetActionEvent world:
                    world.Target = Transform(target).Coordinates;
                    world.Entity = target;
                    return true;
                default:
                    return false;
            }
        }

    /// <summary>
    /// logError is ignored in this stub, which returns null silently; the game's system logs an
    /// error when asked for an entity without an ActionComponent.
    /// </summary>
    public Entity<ActionComponent>? GetAction(EntityUid? action, bool logError = true)
            => action is { } uid && TryComp(uid, out ActionComponent? comp) ? (uid, comp) : null;

        /// <summary>Grants the action to the performer; its event is raised on the container.</summary>
        public void AddAction(EntityUid performer, EntityUid action, EntityUid? container = null)
        {
            var comp = EnsureComp<ActionComponent>(action);
            comp.Container = container ?? comp.Container;
            comp.AttachedEntity = performer;
            EnsureComp<ActionsComponent>(performer).Actions.Add(action);
        }

        public void RemoveProvidedAction(EntityUid performer, EntityUid container, EntityUid action)
        {
            if (!TryComp(action, out ActionComponent? comp) || comp.Container != container || comp.AttachedEntity != performer)
                return;
            comp.AttachedEntity = null;
            if (TryComp(performer, out ActionsComponent? actions))
                actions.Actions.Remove(action);
        }

        public void SetToggled(Entity<ActionComponent?>? action, bool toggled)
        {
            if (action is { } ent && Resolve(ent.Owner, ref ent.Comp, false))
                ent.Comp.Toggled = toggled;
        }

        public void SetCooldown(EntityUid? action, TimeSpan cooldown)
        {
            if (action is { } uid && TryComp(uid, out ActionComponent? comp))
                comp.Cooldown = (_timing.CurTime, _timing.CurTime + cooldown);
        }

        /// <summary>The action shows this entity as its icon.</summary>
        public void SetEntityIcon(EntityUid action, EntityUid? icon)
        {
            if (TryComp(action, out ActionComponent? comp))
                comp.EntityIcon = icon;
        }

        /// <summary>Raises the action's event as from the performer, on the entity that provides it.</summary>
        public void PerformAction(EntityUid performer, Entity<ActionComponent> action, BaseActionEvent? actionEvent = null, bool predicted = true)
        {
            actionEvent ??= GetEvent(action);
            if (actionEvent == null)
                return;
            actionEvent.Performer = performer;
            actionEvent.Action = action;
            actionEvent.Handled = false;
            RaiseLocalEvent(action.Comp.Container ?? performer, (object) actionEvent);
            // A handled event here only leads to ActionPerformedEvent on the action; no cooldown
            // or use delay is started, unlike the game, which starts the action's use delay once
            // it is handled. The predicted argument is ignored.
            if (!actionEvent.Handled)
                return;
            var performed = new Content.Shared.Actions.Events.ActionPerformedEvent(performer);
            RaiseLocalEvent(action, ref performed);
        }
    }

    /// <summary>Makes and keeps the action entities an entity provides.</summary>
    public sealed class ActionContainerSystem : EntitySystem
    {
        [Dependency] private readonly SharedActionsSystem _actions = default!;
        [Dependency] private readonly IPrototypeManager _proto = default!;

        /// <summary>Spawns the action unless the id still names one; false when the prototype is unknown.</summary>
        public bool EnsureAction(EntityUid uid, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] ref EntityUid? actionId, string? actionPrototypeId)
        {
            if (actionId is { } existing && Exists(existing))
                return true;
            if (actionPrototypeId == null || !_proto.HasIndex<EntityPrototype>(actionPrototypeId))
                return false;
            actionId = _actions.EnsureAction(uid, actionId, actionPrototypeId);
            return true;
        }
    }
}

namespace Content.Shared.Actions.Events
{
    /// <summary>Raised on an action after it was performed and handled.</summary>
    [ByRefEvent]
    public readonly record struct ActionPerformedEvent(EntityUid Performer);

    /// <summary>Raised on an action before it is performed; cancelling stops it.</summary>
    [ByRefEvent]
    public record struct ActionAttemptEvent(EntityUid User, bool Cancelled = false);
}

namespace Content.Shared.Actions.Components
{
    /// <summary>An action aimed at something, within a range.</summary>
    [RegisterComponent]
    public sealed partial class TargetActionComponent : Component
    {
        [DataField]
        public float Range = 1f;
    }

    [RegisterComponent]
    public sealed partial class EntityTargetActionComponent : Component
    {
        [DataField]
        public Content.Shared.Actions.EntityTargetActionEvent? Event;
    }
}
