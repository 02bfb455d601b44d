namespace Content.Omu.Common.Paper;

/// <summary>
/// Raised on a signer to ask for the name it signs with; handlers may change Name.
/// </summary>
[ByRefEvent]
public record struct SignatureNameEvent(string Name);
