/*
 * Registered component holding one serialized integer count of recruits, which starts at zero.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Gangwars.Objectives.Components;

[RegisterComponent]
public sealed partial class GangLeaderRecruitConditionComponent : Component
{
	/// <summary>
	/// Can be set from entity data; stays zero when no value is given.
	/// </summary>
	[DataField]
	public int Recruited = 0;
}
