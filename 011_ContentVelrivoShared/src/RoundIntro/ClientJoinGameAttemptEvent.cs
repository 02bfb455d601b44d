/*
 * By-reference event carrying a Handled flag, false by default, that handlers may set.
 */
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.RoundIntro;

[ByRefEvent]
public record struct ClientJoinGameAttemptEvent(bool Handled = false);
