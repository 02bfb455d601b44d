using System.Collections.Generic;
using Content.Server.Atmos.Components;
using Content.Server.GameTicking;
using Content.Server.StationEvents.Events;
using Content.Server.Chat.Systems;
using Content.Server.Station.Systems;
using Content.Velrivo.Common.CCVar;
using Content.Shared.Atmos;
using Content.Shared.Atmos.Components;
using Content.Shared.Shuttles.Components;
using Content.Shared.CCVar;
using Content.Shared.Database;
using Content.Shared.GameTicking.Components;
using Content.Shared.Localizations;
using Robust.Server.GameStates;
using Robust.Shared.Analyzers;
using Robust.Shared.Configuration;
using Robust.Shared.Enums;
using Robust.Shared.Utility;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.StationEvents.Metric.Components;

[RegisterComponent]
public sealed partial class StationAtmosMetricComponent : Component
{
    /// <summary>
    /// A bool is used instead of <c>baselineTile = NaN</c> as
    /// <seealso cref="System.Text.Json.JsonSerializer.Serialize{TValue}(TValue,System.Type,System.Text.Json.JsonSerializerOptions?)"/>
    /// serializes <c>NaN</c> as <c>null</c>.
    /// </summary>
    [ViewVariables] public bool BaselineCaptured;
    /// <summary>
    /// Costs are per tile. A spaced tile weighs half a burning tile (0.5 against 1), and a toxic
    /// tile a quarter (0.25).
    /// </summary>
    [DataField] public double SpacedTileCost = 0.5;
    [DataField] public double FireTileCost = 1;
    [DataField] public int FireLeewayTiles = 20;
    [DataField] public double ToxicTileCost = 0.25;
    /// <summary>
    /// Delay between the baseline capture and the start of the measurement after a round restart.
    /// </summary>
    [DataField] public TimeSpan BaselineDelay = TimeSpan.FromMinutes(2);
    [DataField] public float SpacedPressure = 20; // Lower than breachable LowPressureMultiplier. Same as fire forming.

    /// <summary>
    /// Tiles that haves atmosphere.
    /// </summary>
    [ViewVariables] public HashSet<(EntityUid Grid, Vector2i Tile)> BaselineTiles = new();

    /// <summary>
    /// Toxic amount for each gas: plasma, tritium and frezon at 0.5, ammonia at 1, nitrous oxide at
    /// 2 and carbon dioxide at 5.
    /// </summary>
    [DataField]
    public Dictionary<Gas, float> ToxicGasMoles = new() { { Gas.Plasma, 0.5f }, { Gas.Tritium, 0.5f }, { Gas.Frezon, 0.5f }, { Gas.Ammonia, 1 }, { Gas.NitrousOxide, 2 }, { Gas.CarbonDioxide, 5 } };
}
