using System;
using System.Collections.Generic;

namespace Content.Server.Database;

/// <summary>
/// Rank is nullable, so a holder may have no rank.
/// </summary>
public sealed record YautjaWhitelistHolderRecord(Guid PlayerUserId, string Name, int? Rank, int WhitelistFlags);

/// <summary>Outcome of deleting a clan, including the players that were detached.</summary>
public sealed record YautjaClanDeleteResult(bool Succeeded, List<Guid> DetachedPlayers);
