using Content.Shared.Popups;
using Content.Shared.Silicons.StationAi;

namespace Content.Omu.Server.StationAI;

/// <summary>
/// Private popups that a station AI sees where it looks: at its eye, not at its core.
/// </summary>
public sealed class StationAiEyePopupSystem : EntitySystem
{
    [Dependency] private readonly SharedPopupSystem _popup = default!;

    /// <summary>Shows the message to the entity's own player only.</summary>
    public void PopupToSelf(string message, EntityUid uid)
    {
        _popup.PopupEntity(message, GetEye(uid) ?? uid, uid);
    }

    /// <summary>The eye of an AI held in a core; null for anything else.</summary>
    public EntityUid? GetEye(EntityUid uid)
    {
        if (HasComp<StationAiHeldComponent>(uid)
            && TryComp<StationAiCoreComponent>(Transform(uid).ParentUid, out var core)
            && core.RemoteEntity is { } eye)
            return eye;

        return null;
    }
}
