using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Wraith.Components.Mobs;

[RegisterComponent]
public sealed partial class VoidSummonedComponent : Component;
