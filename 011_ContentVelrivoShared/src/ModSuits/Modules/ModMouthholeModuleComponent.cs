/*
 * Registered, networked component whose only data is a slot name that prototypes can set.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;


namespace Content.Velrivo.Shared.ModSuits.Modules
{
    [RegisterComponent, NetworkedComponent]
    public sealed partial class ModMouthholeModuleComponent : Component
    {
        /// <summary>
        /// Stays "head" unless a prototype gives another value.
        /// </summary>
        [DataField] public string Slot = "head";
    }
}
