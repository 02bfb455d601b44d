// Stand-in for the base game's popups: Content.Shared.Popups. Nothing is drawn; each popup is recorded and logged.
using Robust.Shared.Player;

namespace Content.Shared.Popups;

public enum PopupType : byte
{
    Small,
    SmallCaution,
    Medium,
    MediumCaution,
    Large,
    LargeCaution,
}

/// <summary>A popup as it was asked for: its text, the entity it rose from and the entities it was shown to.</summary>
public sealed record Popup(string Message, EntityUid Source, EntityUid[] Recipients, PopupType Type);

public class SharedPopupSystem : EntitySystem
{
    public readonly List<Popup> Shown = new();

    public void PopupClient(string? message, EntityUid uid, EntityUid? recipient, PopupType type = PopupType.Small)
    {
        if (recipient is { } to)
            Show(message, uid, [to], type);
    }

    public void PopupEntity(string? message, EntityUid uid, EntityUid recipient, PopupType type = PopupType.Small)
        => Show(message, uid, [recipient], type);

    public void PopupEntity(string? message, EntityUid uid, Filter filter, bool recordReplay, PopupType type = PopupType.Small)
        => Show(message, uid, filter.Recipients.Select(s => s.AttachedEntity).OfType<EntityUid>().ToArray(), type);

    /// <summary>Shown to everyone who sees the entity, the user included: no client here has shown it already.</summary>
    public void PopupPredicted(string? message, EntityUid uid, EntityUid? recipient, PopupType type = PopupType.Small)
        => PopupEntity(message, uid, type);

    /// <summary>Shown to everyone who sees the entity.</summary>
    public void PopupEntity(string? message, EntityUid uid, PopupType type = PopupType.Small)
        => PopupEntity(message, uid, Filter.Pvs(uid), true, type);

    /// <summary>Shown to everyone on the coordinates' map.</summary>
    public void PopupCoordinates(string? message, Robust.Shared.Map.EntityCoordinates coordinates, PopupType type = PopupType.Small)
        => PopupEntity(message, coordinates.EntityId, type);

    private void Show(string? message, EntityUid uid, EntityUid[] recipients, PopupType type)
    {
        if (message == null)
            return;
        Shown.Add(new Popup(message, uid, recipients, type));
        Log.Debug($"popup '{message}' at {uid} to {string.Join(", ", recipients)}");
    }
}
