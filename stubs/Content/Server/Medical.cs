// Stand-in for the base game's health analyzer: Content.Server.Medical. A scan that finishes is handled.
using Content.Shared.MedicalScanner;

namespace Content.Server.Medical;

public sealed class HealthAnalyzerSystem : EntitySystem
{
    public override void Initialize()
    {
        SubscribeLocalEvent<HealthAnalyzerComponent, HealthAnalyzerDoAfterEvent>((Entity<HealthAnalyzerComponent> _, ref HealthAnalyzerDoAfterEvent args) => args.Handled |= !args.Cancelled);
    }
}
