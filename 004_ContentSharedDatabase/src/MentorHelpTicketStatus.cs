namespace Content.Shared.Database;

/// <summary>
/// Values come from declaration order, so reordering members changes what stored tickets mean.
/// </summary>
public enum MentorHelpTicketStatus
{
    //No mentors have picked up the ticket
    Open,
    //A mentor has picked it up
    Assigned,
    //Mentors (or the player) are waiting for the other's response
    AwaitingResponse,
    //Ticket has been closed
    Closed,
}
