using JetBrains.Annotations;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.SuitSensors;

[UsedImplicitly, RegisterComponent]
public sealed partial class SuitSensorShockableComponent : Component;
