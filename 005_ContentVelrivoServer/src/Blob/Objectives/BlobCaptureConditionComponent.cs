/*
 * Registers a component that carries one integer target value.
 */
namespace Content.Velrivo.Server.Blob.Objectives;

[RegisterComponent]
public sealed partial class BlobCaptureConditionComponent : Component
{
    /// <summary>
    /// DataField lets prototype data override the default of 800.
    /// </summary>
    [DataField]
    public int Target { get; set; } = 800;
}
