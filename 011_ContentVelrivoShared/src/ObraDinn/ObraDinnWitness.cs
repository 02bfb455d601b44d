namespace Content.Velrivo.Shared.ObraDinn;

/// <summary>
/// Someone who saw or heard a death.
/// </summary>
[DataDefinition]
public sealed partial class ObraDinnWitness
{
    [DataField]
    public string Name = "";
}
