using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BriveLor.View;
using BriveLor.Properties;
using BriveLorNetworkEngine;

namespace BriveLor.Presenter
{
    /// <summary>
    /// Offers this machine's addresses and joins the game at the address and port given; the game
    /// window opens once the connection is made.
    /// </summary>
    class JoinPresenter
    {
        private IJoinView _view;
        /// <summary>
        /// The UI thread's context: the client reports on its network thread.
        /// </summary>
        private SynchronizationContext _context;

        public JoinPresenter(IJoinView view)
        {
            _view = view;
            _context = SynchronizationContext.Current;
            _view.OnJoin += new EventHandler(Join);
            _view.OnDefaultPort += new EventHandler(SetDefaultPort);
            _view.OnCancel += new EventHandler(Cancel);

            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                _view.AddIPAddress(address.ToString());
            }
            _view.Port = HostPresenter.DefaultPort.ToString();
        }

        private void SetDefaultPort(object source, EventArgs e)
        {
            _view.Port = HostPresenter.DefaultPort.ToString();
        }

        private void Cancel(object source, EventArgs e)
        {
            _view.CloseView();
        }

        /// <summary>
        /// An address or port that is not one fails at once; a host that cannot be reached fails
        /// when the client gives up and disconnects.
        /// </summary>
        private void Join(object source, EventArgs e)
        {
            ClientTransceiver client = new ClientTransceiver(_view.PlayerName, _view.Password);
            client.OnConnect += new ConnectedHandler(Connected);
            client.OnDisconnect += new DisconnectedHandler(ConnectionFailed);
            try
            {
                client.Connect(_view.IPAddress, int.Parse(_view.Port));
            }
            catch (Exception)
            {
                ConnectionFailed();
            }
        }

        /// <summary>
        /// Runs before the client starts listening, so the game window's presenter is in place
        /// before anything from the server arrives.
        /// </summary>
        private void Connected(ClientTransceiver client)
        {
            client.OnDisconnect -= new DisconnectedHandler(ConnectionFailed);
            _context.Send(delegate
            {
                _view.MainViewCreated(new MainView(client));
                _view.CloseView();
            }, null);
        }

        private void ConnectionFailed()
        {
            _context.Post(delegate
            {
                MessageBox.Show(Strings.ErrorClientFailedToConnect, Strings.ErrorTitle);
            }, null);
        }
    }
}
