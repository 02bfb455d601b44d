/*
 * Stores sign-radio module settings in a networked component whose fields prototype data can set.
 */
using System.Collections.Generic;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Content.Shared._EinsteinEngines.Language;

namespace Content.Velrivo.Shared.ModSuits.Modules
{
    [RegisterComponent]
    [NetworkedComponent]
    public sealed partial class ModSignRadioComponent : Component
    {
        /// <summary>
        /// Nullable, so data may clear the default language target.
        /// </summary>
        [DataField]
        public ProtoId<LanguagePrototype>? TranslateTo = "TauCetiBasic";

        /// <summary>
        /// Empty unless prototype data fills it.
        /// </summary>
        [DataField]
        public List<string> Languages = new ();
    }
}
