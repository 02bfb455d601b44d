namespace Content.Velrivo.Shared.MobCall;

[RegisterComponent]
public sealed partial class MobCallableComponent : Component;
