using System.Collections.Generic;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// What groups something together. If this changes, everything in <see cref="CrewletDataContext.Habits"/> and <see cref="CrewletDataContext.Routines"/> must be cleared.
/// </summary>
[DataRecord]
public partial record struct CrewletHabitKey(
    CrewletToolAction Action,
    EntProtoId? Tool = null,
    EntProtoId? Target = null,
    string? VerbType = null,
    string? Verb = null,
    string? Group = null,
    string? ToolGroup = null,
    EntProtoId? Ability = null
    );

/// <summary>
/// A group of things. How often it is seen and how much it is reinforced determines how readily it is used.
/// </summary>
/// <remarks>
/// As this is cached, everything must be optimized for fast comparing and hashing.
/// </remarks>
[DataRecord]
public partial record struct CrewletHabit(
    CrewletHabitKey Key,
    int Count,
    bool Learned,
    bool Risky,
    CrewletFacts Facts,
    CrewletFacts Varied,
    CrewletToolState ToolState,
    EntProtoId? Form,
    string? Phrase
    );

/// <summary>
/// Which habits flow causally into other habits.
/// </summary>
[DataRecord]
public partial record struct CrewletRoutine(
    CrewletHabitKey From,
    CrewletHabitKey To,
    int Count
    );

/// <summary>
/// The state of a tool used in a habit.
/// </summary>
/// <param name="Active">Whether the tool is on or off</param>
/// <param name="Reagents">What reagents are present in this tool</param>
[DataRecord]
public partial record struct CrewletToolState(bool Active, List<CrewletToolReagent> Reagents);
