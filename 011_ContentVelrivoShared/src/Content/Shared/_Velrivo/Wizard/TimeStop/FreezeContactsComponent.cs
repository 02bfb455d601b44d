namespace Content.Shared._Velrivo.Wizard.TimeStop;

/// <summary>
/// A field that stops time for what it touches.
/// </summary>
[RegisterComponent]
public sealed partial class FreezeContactsComponent : Component;
