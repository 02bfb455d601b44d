/*
 * Once its grace period is over, each entity with a pending zombie infection gets a symptom on a
 * fixed interval. The system raises a by-ref symptom event on the entity, shows whatever popup
 * text the event ends with, and plays a cough sound if the event still asks for one. The cough
 * plays only when the entity's vocal emote sounds include the cough emote.
 */
using Content.Shared.Chat;
using Content.Shared.Chat.Prototypes;
using Content.Shared.Popups;
using Content.Shared.Zombies;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Zombies;

public sealed partial class PendingZombieSymptomSystem : EntitySystem
{
    [Dependency]
    private readonly SharedChatSystem _chat = default!;

    [Dependency]
    private readonly SharedPopupSystem _popup = default!;

    [Dependency]
    private readonly IGameTiming _timing = default!;

    [Dependency]
    private readonly IPrototypeManager _proto = default!;

    private static readonly ProtoId<EmotePrototype> CoughEmote = "Cough";

    private static readonly LocId SymptomPopup = "zombie-infection-symptom";

    /// <inheritdoc/>
    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var now = _timing.CurTime;
        var query = EntityQueryEnumerator<PendingZombieComponent>();
        while (query.MoveNext(out var uid, out var pending))
        {
            // Only entities whose grace period has reached zero or below show symptoms.
            if (pending.GracePeriod > TimeSpan.Zero)
                continue;

            if (now < pending.NextSymptom)
                continue;

            // The next symptom is scheduled from now, not from the old time, so missed ticks never
            // pile up: an interval of 10s at now 25s gives 35s.
            pending.NextSymptom = now + pending.SymptomInterval;

            var ev = new PendingZombieSymptomEvent(SymptomPopup);
            // The event is raised by ref, so handlers' changes to the popup or the cough flag
            // reach the code below.
            RaiseLocalEvent(uid, ref ev);

            _popup.PopupEntity(Loc.GetString(ev.Popup, ("target", uid)), uid, PopupType.SmallCaution);

            if (ev.Cough)
                PlayCough(uid);
        }
    }

    private void PlayCough(EntityUid uid)
    {
        if (!TryComp<Content.Shared.Speech.Components.VocalComponent>(uid, out var vocal) || vocal.EmoteSounds is not { } emoteSounds)
            return;

        if (!_proto.TryIndex(emoteSounds, out var sounds) || !sounds.Sounds.ContainsKey(CoughEmote))
            return;

        _chat.TryPlayEmoteSound(uid, sounds, CoughEmote);
    }
}

/// <summary>
/// Raised on the infected entity just before the symptom popup is shown,
/// so other systems can change the popup text or suppress the cough.
/// </summary>
[ByRefEvent]
public record struct PendingZombieSymptomEvent(LocId Popup, bool Cough = true);
