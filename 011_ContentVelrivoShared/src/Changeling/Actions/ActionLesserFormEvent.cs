using Content.Velrivo.Shared.Changeling.Components.Abilities;
using Content.Shared.Actions;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Changeling.Actions;

public sealed partial class ActionLesserFormEvent : InstantActionEvent;
