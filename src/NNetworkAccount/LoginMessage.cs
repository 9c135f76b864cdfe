/*
 * Builds an event message of the LOGIN event type that carries the given username.
 */
using AgoraGames.Hydra;
using NEventSystem;
using NUtilities;

namespace NNetworkAccount
{
	class LoginMessage: EventMessage
	{
		public LoginMessage(string username) : base((int) EEventType.LOGIN, false)
		{
			this.Username = username;
		}

		public override string ToString()
		{
			return "Login";
		}
	}
}
