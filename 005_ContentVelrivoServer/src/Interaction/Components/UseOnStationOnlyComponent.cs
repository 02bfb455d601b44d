using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Attributes;
using System.Collections.Immutable;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Content.Velrivo.Server.Interaction.Components;

namespace Content.Velrivo.Server.Interaction.Components;

[RegisterComponent]
public sealed partial class UseOnStationOnlyComponent : Component
{
}
