/*
 * Serializable HEARTBEAT event that carries a game time and a ping value, both read-only after
 * construction. The one-argument constructor leaves ping at its default of 0, so GetPlayerPing
 * then returns 0.
 */
using UnityEngine;
using System;
using NEventSystem;

namespace NNetworkMatch {
	[Serializable]
	public class HeartbeatMessage : EventMessage {
        private float gameTime;
        private int ping;

		public HeartbeatMessage(float gameTime) : base(EEventType.HEARTBEAT) {
            this.gameTime = gameTime;
		}

        public HeartbeatMessage(float gameTime, int ping) : base(EEventType.HEARTBEAT) {
            this.gameTime = gameTime;
            this.ping = ping;
        }

        public float GameTime {
            get {
                return gameTime;
            }
        }

        public int GetPlayerPing {
            get {
                return ping;
            }
        }
	}
}
