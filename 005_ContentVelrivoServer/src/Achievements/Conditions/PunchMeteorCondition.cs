using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using Content.Velrivo.Common.Surgery;
using Content.Server.Mining;
using Content.Shared.Examine;
using Content.Shared.Weapons.Melee.Events;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;
using Content.Shared.Mobs;
using Robust.Shared.Serialization.Manager.Definition;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class PunchMeteorCondition : AchievementCondition;
