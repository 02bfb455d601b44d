using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Progresses achievements when a player completes a round without taking any damage.
/// </summary>
public sealed partial class UndamagedCondition : AchievementCondition;
