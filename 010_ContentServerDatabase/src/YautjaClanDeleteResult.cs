/*
 * Carries whether a Yautja clan deletion succeeded and which player ids were detached.
 */
using System;
using System.Collections.Generic;

namespace Content.Server.Database;

public sealed record YautjaClanDeleteResult(
    bool Succeeded,
    List<Guid> DetachedPlayers);
