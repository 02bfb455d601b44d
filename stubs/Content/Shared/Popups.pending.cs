// Stand-in for the base game's popups: Content.Shared.Popups. A popup is recorded and logged, not shown.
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

public class SharedPopupSystem : EntitySystem
{
    /// <summary>Every popup asked for, in order.</summary>
    public readonly List<(string Message, EntityUid Uid, PopupType Type)> Shown = new();

    public void PopupEntity(string? message, EntityUid uid, PopupType type = PopupType.Small) => Record(message, uid, type);

    public void PopupPredicted(string? message, EntityUid uid, EntityUid? recipient, PopupType type = PopupType.Small) => Record(message, uid, type);

    private void Record(string? message, EntityUid uid, PopupType type)
    {
        if (message == null)
            return;
        Shown.Add((message, uid, type));
        Log.Info($"Popup on {ToPrettyString(uid)}: {message}");
    }
}
