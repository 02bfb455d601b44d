/*
 * Registered disease-effect component, derived from ScalingDiseaseEffect, holding one
 * data-configured value.
 */
#nullable enable
namespace Content.Velrivo.Shared.Disease.Components
{
    [global::Robust.Shared.GameObjects.RegisterComponentAttribute]
    public sealed partial class DiseaseChanceConditionComponent : global::Content.Velrivo.Shared.Disease.Components.ScalingDiseaseEffect
    {
        /// <summary>
        /// Defaults to 0.5 when the data omits it.
        /// </summary>
        [global::Robust.Shared.Serialization.Manager.Attributes.DataFieldAttribute()]
        public float Chance = 0.5f;
    }
}
