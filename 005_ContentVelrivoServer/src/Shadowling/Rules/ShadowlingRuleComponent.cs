/*
 * Registered component that stores one shadowling win-condition value on a game-rule entity.
 */
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Shadowling.Rules
{
    [RegisterComponent]
    public sealed partial class ShadowlingRuleComponent : Component
    {
        /// <summary>
        /// DataField lets serialized prototype data set this; when omitted, the field keeps its
        /// default.
        /// </summary>
        [DataField]
        public ShadowlingWinCondition WinCondition;
   }
}
