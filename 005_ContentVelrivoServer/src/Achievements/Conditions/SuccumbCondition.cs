using System.Diagnostics.CodeAnalysis;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Server.Achievements.Conditions;

[DataDefinition]
public sealed partial class SuccumbCondition : AchievementCondition;
