using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Content.Shared.Research.Prototypes;
using Content.Shared.Whitelist;
using Robust.Shared.Localization;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;

namespace Content.Velrivo.Shared.ModSuits;

[Prototype]
public sealed partial class ModThemePrototype : IPrototype
{
    /// <summary>
    /// Filled from the prototype's id on load; the null! default stands only until then.
    /// </summary>
    [IdDataField]
    public string ID { get; private set; } = null!;

    /// <summary>
    /// Localization key rather than display text; null when the theme sets no name.
    /// </summary>
    [DataField]
    public LocId? Name;

    // how much complexity a single mod suit can support.
    [DataField]
    public int ComplexityMax = 15;

    // the multiplier for how much charge the modsudits draw from the power cell.
    [DataField]
    public float ChargeDrain = 0.8f;

    /// <summary>
    /// Uses the whitelist type to list forbidden modules; null means no such list.
    /// </summary>
    [DataField]
    public EntityWhitelist? BlacklistedModules;

    /// <summary>
    /// Null means the theme sets no allowed-module list.
    /// </summary>
    [DataField]
    public EntityWhitelist? AllowedModules;

    // Modules that are included by default on the suit.
    [DataField]
    public List<EntProtoId> InbuiltModules = [];
    /// <summary>
    /// Time it takes to activate or deactivate a control scheme.
    /// </summary>
    [DataField]
    public TimeSpan ActivationStepTime = TimeSpan.FromSeconds(1);
}
