/*
 * Declares an abstract entity system with no members, so it adds nothing on its own; a derived
 * class must provide any event handling or state.
 */
using Content.Shared.Actions;
using Content.Shared.DoAfter;
using Content.Shared.Doors.Systems;
using Content.Shared.Examine;
using Content.Shared.Movement.Components;
using Content.Shared.Movement.Events;
using Content.Shared.Movement.Systems;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.IoC;
using Robust.Shared.Network;
using Robust.Shared.Random;

namespace Content.Velrivo.Shared.Blob;

public abstract class SharedBlobbernautSystem : EntitySystem
{
}
