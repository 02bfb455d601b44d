namespace Content.Velrivo.Shared.MisandryBox.Thunderdome;

[RegisterComponent]
public sealed partial class ThunderdomeArenaProtectedComponent : Component;
