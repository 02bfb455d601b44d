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

namespace Content.Shared.Actions;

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
public sealed class GetItemActionsEvent(SharedActionsSystem actions, EntityUid provider, EntityUid user, bool inHands) : EntityEventArgs
{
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
}

[RegisterComponent]
public sealed partial class InstantActionComponent : Component
{
    [DataField]
    public InstantActionEvent? Event;
}

[RegisterComponent]
public sealed partial class ActionsComponent : Component
{
    [ViewVariables]
    public readonly HashSet<EntityUid> Actions = new();
}

public class SharedActionsSystem : EntitySystem
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<GotEquippedEvent>(OnEquipped);
    }

    private void OnEquipped(GotEquippedEvent args)
    {
        var ev = new GetItemActionsEvent(this, args.Equipment, args.Equipee, false);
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
        var action = Spawn(prototypeId);
        EnsureComp<ActionComponent>(action).Container = container;
        return action;
    }

    /// <summary>Raises the action's event as from the performer, on the entity that provides it.</summary>
    public void PerformAction(EntityUid performer, Entity<ActionComponent> action, BaseActionEvent? actionEvent = null, bool predicted = true)
    {
        actionEvent ??= CompOrNull<InstantActionComponent>(action)?.Event;
        if (actionEvent == null)
            return;
        actionEvent.Performer = performer;
        actionEvent.Action = action;
        actionEvent.Handled = false;
        RaiseLocalEvent(action.Comp.Container ?? performer, (object) actionEvent);
    }
}
