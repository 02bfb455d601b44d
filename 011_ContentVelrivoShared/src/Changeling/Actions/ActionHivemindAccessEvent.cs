using System.Numerics;
using Content.Velrivo.Shared.Changeling.Components.Abilities;
using Content.Velrivo.Shared.Changeling.Systems;
using Content.Shared.Actions;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Changeling.Actions;

public sealed partial class ActionHivemindAccessEvent : InstantActionEvent;
