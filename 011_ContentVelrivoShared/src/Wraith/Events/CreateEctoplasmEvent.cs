using Content.Shared.Actions;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.Events;

public sealed partial class CreateEctoplasmEvent : InstantActionEvent;
