using Content.Omu.Server.Objectives.Systems;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;

namespace Content.Omu.Server.Objectives.Components;

[RegisterComponent,
 Access(typeof(CyberneticMantleExistsOnStationRequirementSystem))]
public sealed partial class CyberneticMantleExistsOnStationRequirementComponent : Component;
