namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Callback for returning match updates.  This can happen for a number
    /// of reasons.  For example, receipt of a match invitation.
    /// </summary>
    /// <param name="match">The updated match</param>
    /// <param name="shouldAutoLaunch">True if, as a result of the match update, we should automatically
    /// launch into the match, as is the case when the player presses a notification.</param>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
