using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Enchanting.Components;

[RegisterComponent, NetworkedComponent]
[EntityCategory("Enchants")]
public sealed partial class KnockbackEnchantComponent : Component;
