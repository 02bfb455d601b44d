/*
 * Declares action event types for xenobiology abilities. The slime latch, corpse eating and xeno
 * vac events each target an entity, while the xeno vac clear event is an instant action with no
 * target. Only the latch event carries its own data.
 */
using System.Buffers;
using System.Collections.Immutable;
using JetBrains.Annotations;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Sequence;
using Robust.Shared.Serialization.Markdown.Validation;
using Content.Shared.Actions;
using Robust.Shared.Serialization.Manager.Exceptions;
using Robust.Shared.Utility;
using Robust.Shared.GameObjects;
using Content.Shared.Tag;

namespace Content.Velrivo.Shared.Xenobiology;

/// <summary>
/// Represents an attack action from a slime with those abilities.
/// </summary>
public sealed partial class SlimeLatchEvent : EntityTargetActionEvent
{
    /// <summary>
    /// Damage value raised with the latch event. It defaults to 5 and can be overridden from the
    /// action's serialized data through DataField.
    /// </summary>
    [DataField]
    public float Damage = 5f;
}

public sealed partial class EatCorpseEvent : EntityTargetActionEvent
{
}

#region Xeno Vac

public sealed partial class XenoVacEvent : EntityTargetActionEvent
{
}

public sealed partial class XenoVacClearEvent : InstantActionEvent
{
}

#endregion
