// Stand-in for the base game's activatable windows: Content.Shared.UserInterface.
namespace Content.Shared.UserInterface;

/// <summary>Raised on an entity after a user's activation opened its window.</summary>
public sealed class AfterActivatableUIOpenEvent(EntityUid user, EntityUid actor) : EntityEventArgs
{
    public readonly EntityUid User = user;
    public readonly EntityUid Actor = actor;
}

/// <summary>An entity whose window of this key opens when it is activated.</summary>
[RegisterComponent]
public sealed partial class ActivatableUIComponent : Component
{
    [DataField(required: true)]
    public Enum? Key;
}

/// <summary>Opens an activatable entity's window for the user who activates it.</summary>
public sealed class ActivatableUISystem : EntitySystem
{
    [Dependency] private readonly SharedUserInterfaceSystem _ui = default!;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<ActivatableUIComponent, Content.Shared.Interaction.ActivateInWorldEvent>(OnActivate);
    }

    private void OnActivate(Entity<ActivatableUIComponent> ent, ref Content.Shared.Interaction.ActivateInWorldEvent args)
    {
        if (args.Handled || ent.Comp.Key is not { } key || !_ui.TryOpenUi(ent, key, args.User))
            return;
        args.Handled = true;
        RaiseLocalEvent(ent, new AfterActivatableUIOpenEvent(args.User, args.User));
    }
}
