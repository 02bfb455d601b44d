namespace Content.Velrivo.Shared.MartialArts.Events;

/// <summary>
/// A Capoeira combo, performed.
/// </summary>
[Serializable, ImplicitDataDefinitionForInheritors]
public abstract partial class BaseCapoeiraEvent : EntityEventArgs;

/// <summary>
/// A wrestling move, performed.
/// </summary>
[Serializable, ImplicitDataDefinitionForInheritors]
public abstract partial class BaseWrestlingEvent : EntityEventArgs;
