/*
 * Serializable REQUEST_RESEND event that names a run of messages to send again. It holds the
 * number of the first message and how many to resend, both fixed at construction.
 */
using System;
using NEventSystem;

namespace NNetworkMatch
{
	[Serializable]
	public class RequestResendMessage : EventMessage
	{
		int firstResendMessage;
		int numberToResend;

		public RequestResendMessage (int firstResendMessage, int numberToResend) : base(EEventType.REQUEST_RESEND)
		{
			this.firstResendMessage = firstResendMessage;
			this.numberToResend = numberToResend;
		}

		public int FirstResendMessage
		{
			get{return firstResendMessage;}
		}

		public int NumberToResend
		{
			get{return numberToResend;}
		}
	}
}
