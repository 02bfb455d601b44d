namespace Content.Velrivo.Shared.Devil;

/// <summary>
///     Devil contract event that runs with a chance.
/// </summary>
[DataDefinition]
public sealed partial class DevilContractChanceEvent : BaseDevilContractEvent { }
