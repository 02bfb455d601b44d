// Stand-in for the base game's alerts (the HUD icons): Content.Shared.Alert. Alerts shown are kept per entity.
using Robust.Shared.Prototypes;

namespace Content.Shared.Alert;

[Prototype("alert")]
public sealed partial class AlertPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}

[RegisterComponent]
public sealed partial class AlertsComponent : Component
{
    /// <summary>The alerts shown, with their severity.</summary>
    [ViewVariables]
    public readonly Dictionary<ProtoId<AlertPrototype>, short?> Alerts = new();
}

public sealed class AlertsSystem : EntitySystem
{
    public void ShowAlert(EntityUid uid, ProtoId<AlertPrototype> alert, short? severity = null)
    {
        EnsureComp<AlertsComponent>(uid).Alerts[alert] = severity;
        Log.Debug($"alert {alert} ({severity}) shown to {uid}");
    }

    public void ClearAlert(EntityUid uid, ProtoId<AlertPrototype> alert)
    {
        if (TryComp(uid, out AlertsComponent? alerts))
            alerts.Alerts.Remove(alert);
    }
}
