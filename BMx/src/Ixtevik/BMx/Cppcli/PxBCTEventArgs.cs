/*
 * Carries one event's action, its login, presence and tunnel details and an entry number; code in
 * this assembly fills the internal fields, and handlers read them through getters.
 */
using System;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli
{
	public class PxBCTEventArgs : EventArgs
	{
		internal PxjfEventAction action;
		internal LoginActionDetail loginDetail;
		internal PresenceActionDetail presenceDetail;
		internal TunnelActionDetail tunnelDetail;
		internal int entry;

		public PxjfEventAction Action {
			get { return action; }
		}
		public LoginActionDetail Ldetail {
			get { return loginDetail; }
		}
		public PresenceActionDetail Pdetail {
			get { return presenceDetail; }
		}
		public TunnelActionDetail Tdetail {
			get { return tunnelDetail; }
		}
		/// <summary>
		/// Each read boxes the int entry anew, so callers must cast the result back to int.
		/// </summary>
		public ValueType Entry {
			get { return entry; }
		}
	}
}
