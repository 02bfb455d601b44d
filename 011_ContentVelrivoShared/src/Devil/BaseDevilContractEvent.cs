namespace Content.Velrivo.Shared.Devil;

/// <summary>
/// A clause of a devil's contract, raised on the signer.
/// </summary>
[ImplicitDataDefinitionForInheritors]
public abstract partial class BaseDevilContractEvent
{
    public EntityUid Target;
}
