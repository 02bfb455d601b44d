namespace Content.Velrivo.Shared.Devil;

/// <summary>
///     Devil contract event that makes the fan lose an organ.
/// </summary>
[DataDefinition]
public sealed partial class DevilContractLoseOrganEvent : BaseDevilContractEvent { }
