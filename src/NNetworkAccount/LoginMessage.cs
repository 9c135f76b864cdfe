using AgoraGames.Hydra;
using NEventSystem;
using NUtilities;

namespace NNetworkAccount
{
	class LoginMessage: EventMessage
	{
		public LoginMessage(string username) : base((int) NetworkAccount.ENetworkAccountEvents.LOGIN, false)
		{
			this.Username = username;
		}

		public override string ToString()
		{
			return "Login";
		}
	}
}
