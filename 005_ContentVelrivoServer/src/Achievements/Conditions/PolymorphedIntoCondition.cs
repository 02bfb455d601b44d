using JetBrains.Annotations;

namespace Content.Velrivo.Server.Achievements.Conditions;

[PublicAPI]
public sealed partial class PolymorphedIntoCondition : PrototypeFilteredCondition;
