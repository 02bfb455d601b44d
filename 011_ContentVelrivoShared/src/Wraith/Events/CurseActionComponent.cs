using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Wraith.Events;

[RegisterComponent]
public sealed partial class CurseActionComponent : Component;
