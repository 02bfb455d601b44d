// Stand-in for another fork's signatures: Content.Server._DV.Paper (a signature is a stamp in the signer's ID name, else their name).
namespace Content.Server._DV.Paper
{
    using Content.Omu.Common.Paper;
    using Content.Shared.Access.Systems;
    using Content.Shared.Paper;

    public sealed class SignatureSystem : EntitySystem
    {
        [Dependency] private readonly SharedIdCardSystem _idCard = default!;

        /// <summary>Signs once per name.</summary>
        public bool TrySignPaper(Entity<PaperComponent> paper, EntityUid signer, EntityUid pen)
        {
            var name = _idCard.TryFindIdCard(signer, out var card) && !string.IsNullOrWhiteSpace(card.Comp.FullName) ? card.Comp.FullName : Name(signer);
            var ev = new SignatureNameEvent(name);
            RaiseLocalEvent(signer, ref ev);
            if (paper.Comp.StampedBy.Any(s => s.StampedName == ev.Name))
                return false;
            paper.Comp.StampedBy.Add(new StampDisplayInfo { StampedName = ev.Name, StampedColor = Color.Black });
            return true;
        }
    }
}
