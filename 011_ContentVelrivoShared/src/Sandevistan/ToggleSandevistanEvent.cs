using Content.Shared.Actions;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Sandevistan;

public sealed partial class ToggleSandevistanEvent : InstantActionEvent;
