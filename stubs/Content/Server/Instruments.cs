// Stand-in for the base game's instruments: Content.Server.Instruments. An instrument may follow a master instrument, as in a band.
namespace Content.Server.Instruments;

[RegisterComponent]
public sealed partial class InstrumentComponent : Component
{
    [ViewVariables]
    public bool Playing;

    /// <summary>The instrument this one plays along with.</summary>
    [ViewVariables]
    public EntityUid? Master;

    /// <summary>Who plays it.</summary>
    [ViewVariables]
    public EntityUid? InstrumentPlayer;
}

/// <summary>An instrument being played now.</summary>
[RegisterComponent]
public sealed partial class ActiveInstrumentComponent : Component;
