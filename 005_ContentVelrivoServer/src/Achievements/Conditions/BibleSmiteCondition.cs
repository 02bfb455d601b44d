using JetBrains.Annotations;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Smite someone.
/// </summary>
[PublicAPI]
public sealed partial class BibleSmiteCondition : PrototypeFilteredCondition;
