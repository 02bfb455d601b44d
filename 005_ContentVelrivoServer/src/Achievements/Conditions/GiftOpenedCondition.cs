using JetBrains.Annotations;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Open someone's gifts
/// </summary>
[PublicAPI]
public sealed partial class GiftOpenedCondition : PrototypeFilteredCondition;
