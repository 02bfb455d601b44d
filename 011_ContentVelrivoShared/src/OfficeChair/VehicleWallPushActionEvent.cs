using Content.Shared.Actions;

namespace Content.Velrivo.Shared.OfficeChair;

public sealed partial class VehicleWallPushActionEvent : WorldTargetActionEvent;
