// Stand-in for the base game's radio: Content.Server.Radio.EntitySystems. Nothing is transmitted; each message is recorded and logged.
using Content.Shared.Radio;
using Robust.Shared.Prototypes;

namespace Content.Server.Radio.EntitySystems;

/// <summary>A radio message as it was sent: who spoke, what, on which channel.</summary>
public sealed record RadioMessage(EntityUid Source, string Name, string Message, ProtoId<RadioChannelPrototype> Channel);

public sealed class RadioSystem : EntitySystem
{
    public readonly List<RadioMessage> Sent = new();

    public void SendRadioMessage(EntityUid messageSource, string message, ProtoId<RadioChannelPrototype> channel, EntityUid radioSource, bool escapeMarkup = true)
    {
        Sent.Add(new RadioMessage(messageSource, Name(messageSource), message, channel));
        Log.Info($"[{channel}] {Name(messageSource)}: {message}");
    }
}
