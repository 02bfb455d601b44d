using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Weapons.Multihit;

[NetworkedComponent, RegisterComponent]
public sealed partial class EngineeringStaffComponent : Component;
