// Stand-in for the base game's actions: Content.Shared.Actions. An action is an entity spawned from its prototype.
using Content.Shared.Inventory.Events;
using Robust.Shared.Prototypes;

namespace Content.Shared.Actions;

[ImplicitDataDefinitionForInheritors]
public abstract partial class BaseActionEvent : HandledEntityEventArgs
{
    public EntityUid Performer;
    public EntityUid Action;
}

public abstract partial class InstantActionEvent : BaseActionEvent;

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
