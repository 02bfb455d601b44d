using Content.Shared.Chemistry.Components;
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Used for the hypospray module, handles medical injections into the prodiving entity.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModInjectModuleComponent : Component
{
    /// <summary>
    /// Sound played when injecting.
    /// </summary>
    [DataField]
    public SoundSpecifier? Sound = new SoundPathSpecifier("/Audio/Items/hypospray.ogg");

    /// <summary>
    /// Stores the object's solution.
    /// </summary>
    [DataField(required: true)]
    public Solution Solution = new ();

    /// <summary>
    /// Does this hypospray clear stuns?
    /// </summary>
    [DataField]
    public bool ClearStuns;
}
