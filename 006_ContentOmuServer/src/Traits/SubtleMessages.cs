/*
 * Shows a random localized line privately, at random intervals, to each entity that has the
 * component. On map init the entity's first deadline is set a random span after the current time.
 * Each tick the system checks every such entity. Once a deadline passes, it draws the next
 * deadline before anything else, so a skipped turn is still rescheduled.
 */
using Content.Omu.Server.Arcade;
using Content.Omu.Server.StationAI;
using Content.Shared.Dataset;
using Content.Shared.Random.Helpers;
using Content.Shared.Silicons.StationAi;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Traits;

[RegisterComponent, AutoGenerateComponentPause, Access(typeof(SubtleMessagesSystem))]
public sealed partial class SubtleMessagesComponent : Component
{
    [DataField(required: true)]
    public ProtoId<LocalizedDatasetPrototype> Messages;

    [DataField]
    public ProtoId<LocalizedDatasetPrototype>? StationAiMessages;

    [DataField(required: true)]
    public TimeSpan MaxTimeBetweenMessages;

    [DataField(required: true)]
    public TimeSpan MinTimeBetweenMessages;

    /// <summary>
    /// Absolute game time of the next popup. It is saved as an offset and shifted while the entity
    /// is paused.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextMessageTime;
}

public sealed class SubtleMessagesSystem : EntitySystem
{
    [Dependency] private readonly PolybiusAttackEffectsSystem _attackEffects = null!;
    [Dependency] private readonly StationAiEyePopupSystem _eyePopup = null!;
    [Dependency] private readonly IPrototypeManager _prototype = null!;
    [Dependency] private readonly IRobustRandom _random = null!;
    [Dependency] private readonly IGameTiming _timing = null!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<SubtleMessagesComponent, MapInitEvent>(OnMapInit);
    }

    private void OnMapInit(Entity<SubtleMessagesComponent> ent, ref MapInitEvent args)
    {
        // For example, a minimum of 2 minutes and a maximum of 5 minutes at CurTime 10 minutes
        // gives a first popup between minutes 12 and 15.
        ent.Comp.NextMessageTime = _timing.CurTime + _random.Next(ent.Comp.MinTimeBetweenMessages, ent.Comp.MaxTimeBetweenMessages);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var query = EntityQueryEnumerator<SubtleMessagesComponent>();
        while (query.MoveNext(out var uid, out var subtleMessages))
        {
            if (subtleMessages.NextMessageTime > _timing.CurTime)
                continue;

            // Rescheduled before the attack-lines check. A message skipped here waits a full new
            // interval instead of retrying on the next tick.
            subtleMessages.NextMessageTime = _timing.CurTime + _random.Next(subtleMessages.MinTimeBetweenMessages, subtleMessages.MaxTimeBetweenMessages);

            if (_attackEffects.IsShowingAttackLines(uid))
                continue;

            var ai = HasComp<StationAiHeldComponent>(uid);
            // Station AI holders fall back to Messages when StationAiMessages is null.
            var datasetId = ai ? subtleMessages.StationAiMessages ?? subtleMessages.Messages : subtleMessages.Messages;
            var text = _random.Pick(_prototype.Index(datasetId));
            _eyePopup.PopupToSelf(text, uid);
        }
    }
}
