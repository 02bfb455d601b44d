/*
 * A riposte-check event with no members of its own beyond the base.
 */
namespace Content.Velrivo.Common.MartialArts;

public sealed class CanDoCQCEvent : BaseRiposteCheckEvent;
