using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.MartialArts;

/// <summary>
/// Raised on a target when checking if it can perform a riposte.
/// </summary>
[ImplicitDataDefinitionForInheritors]
public abstract partial class BaseRiposteCheckEvent : HandledEntityEventArgs;
