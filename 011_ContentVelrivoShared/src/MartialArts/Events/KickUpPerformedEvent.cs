namespace Content.Velrivo.Shared.MartialArts.Events;

public sealed partial class KickUpPerformedEvent : BaseCapoeiraEvent;
