using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Utility;

namespace Content.Omu.Server.Crewlet;

[RegisterComponent]
public sealed partial class CrewletCastComponent : Component
{
}
