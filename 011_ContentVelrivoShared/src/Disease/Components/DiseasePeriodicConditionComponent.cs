/*
 * Networked component, derived from ScalingDiseaseEffect, pairing two data-configured delay bounds
 * with two fields synced through generated component state.
 */
#nullable enable
namespace Content.Velrivo.Shared.Disease.Components
{
    [global::Robust.Shared.GameObjects.RegisterComponentAttribute, global::Robust.Shared.GameStates.NetworkedComponentAttribute()]
    [global::Robust.Shared.Analyzers.AutoGenerateComponentStateAttribute()]
    public sealed partial class DiseasePeriodicConditionComponent : global::Content.Velrivo.Shared.Disease.Components.ScalingDiseaseEffect
    {
        /// <summary>
        /// Lower delay bound, 10 seconds unless the data sets it.
        /// </summary>
        [global::Robust.Shared.Serialization.Manager.Attributes.DataFieldAttribute()]
        public global::System.TimeSpan DelayMin = global::System.TimeSpan.FromSeconds(10);

        /// <summary>
        /// Upper delay bound, 30 seconds unless the data sets it.
        /// </summary>
        [global::Robust.Shared.Serialization.Manager.Attributes.DataFieldAttribute()]
        public global::System.TimeSpan DelayMax = global::System.TimeSpan.FromSeconds(30);

        /// <summary>
        /// Starts at zero; it is networked, not loaded from data.
        /// </summary>
        [global::Robust.Shared.Analyzers.AutoNetworkedField()]
        public global::System.TimeSpan TimeSinceLast = global::System.TimeSpan.FromSeconds(0);

        /// <summary>
        /// Starts null, so an unset delay stays distinct from a zero delay.
        /// </summary>
        [global::Robust.Shared.Analyzers.AutoNetworkedField()]
        public global::System.TimeSpan? CurrentDelay = null;
    }
}
