using Robust.Shared.GameObjects;
namespace Content.Velrivo.Shared.Training
{
    [RegisterComponent] 
    public sealed partial class QuartermasterTrainingComponent : Component
    {
    }
}
