using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown.Validation;
using System.Collections.Immutable;

namespace Content.Velrivo.Shared.Factory.Filters;

[RegisterComponent, NetworkedComponent]
public sealed partial class CuffFilterComponent : Component
{
}
