/*
 * Immutable bundle of client info, monitor index and starting selection that
 * StargateApp.InitStargate reads to set up its state.
 */
using System.Windows;

namespace UI.Logic
{
	public class InitialState
	{
		public ClientInfo ClientInfo { get; }

		public int MonitorIdx { get; }

		public Rect Selection { get; }

		public InitialState(ClientInfo clientInfo, int monitorIdx, Rect selection)
		{
			this.ClientInfo = clientInfo;
			this.MonitorIdx = monitorIdx;
			this.Selection = selection;
		}
	}
}
