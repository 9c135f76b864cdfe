// Stand-in for the Google Play Games plug-in: the multiplayer types that the game's delegates name.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}
