using Content.Shared.Magic.Events;

namespace Content.Velrivo.Shared.Mimery;

public sealed partial class FingerGunsActionEvent : ProjectileSpellEvent;
