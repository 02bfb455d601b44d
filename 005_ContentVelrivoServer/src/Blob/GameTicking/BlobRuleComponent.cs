namespace Content.Velrivo.Server.Blob.GameTicking;

/// <summary>
/// The blob game rule; Stage is how far the blob has grown.
/// </summary>
[RegisterComponent]
public sealed partial class BlobRuleComponent : Component
{
    [DataField]
    public BlobStage Stage = BlobStage.Default;
}

public enum BlobStage : byte
{
    Default,
    Critical,
}
