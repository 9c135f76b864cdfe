using System;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Delegate to be called when another player invited us to a game.
    /// </summary>
    /// <param name="invitation">Describes the invitation.</param><param name="shouldAutoAccept">Signals that the game 
    /// should automatically accept this invitation.  This should only happen if the player has tapped on a notification.
    /// </param>
    public delegate void InvitationReceivedDelegate(Multiplayer.Invitation invitation, bool shouldAutoAccept);
}
