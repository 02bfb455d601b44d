using Content.Shared.Actions;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Wraith.Events;

public sealed partial class CreateSmokeSpookEvent : InstantActionEvent;
