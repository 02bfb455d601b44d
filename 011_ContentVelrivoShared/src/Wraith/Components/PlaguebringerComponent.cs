using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;
namespace Content.Velrivo.Shared.Wraith.Components;

[RegisterComponent, NetworkedComponent]
public sealed partial class PlaguebringerComponent : Component, ISerializationGenerated<PlaguebringerComponent>
{
}
