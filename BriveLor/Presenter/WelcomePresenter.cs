using System;
using System.Windows.Forms;
using BriveLor.View;

namespace BriveLor.Presenter
{
    /// <summary>
    /// Wires the welcome view's three buttons to their actions; every cancel or disconnect path
    /// ends in the same ShowView call.
    /// </summary>
    class WelcomePresenter
    {
        private IWelcomeView _view;
        private IMainView _mainView;

        /// <summary>
        /// Creates a new WelcomePresenter. Takes the WelcomeView as a parameter.
        /// </summary>
        /// <param name="view"> Provides access to a welcome View.</param>
        public WelcomePresenter(IWelcomeView view)
        {
            _view = view;
            _view.OnHost += ShowHostWindow;
            _view.OnJoin += ShowJoinWindow;
            _view.OnQuit += ExitProgram;
        }

        /// <summary>
        /// Hides the this view and then prepares to launch the Host view.
        /// </summary>
        /// <param name="source"> The Object which sent the event.</param>
        /// <param name="e"> Event arguments.</param>
        private void ShowHostWindow(object source, EventArgs e)
        {
            // Each click builds a fresh host view wired only to this presenter, so the welcome
            // view stays hidden until that view cancels or a game it starts disconnects.
            IHostView hostView = new HostView();
            hostView.OnCancel += ShowWelcomeWindow;
            hostView.OnMainViewCreated += MainViewCreated;
            // Hide comes after the handlers are attached, so the welcome view is never hidden
            // without a way back.
            _view.HideView();
        }

        /// <summary>
        /// Hides the this view and then prepares to launch the Join view.
        /// </summary>
        /// <param name="source"> The Object which sent the event.</param>
        /// <param name="e"> Event arguments.</param>
        private void ShowJoinWindow(object source, EventArgs e)
        {
            IJoinView joinView = new JoinView();
            joinView.OnCancel += ShowWelcomeWindow;
            joinView.OnMainViewCreated += MainViewCreated;
            _view.HideView();
        }

        private void MainViewCreated(object source, EventArgs e)
        {
            // Only a sender that implements IMainView should raise this; any other sender leaves
            // _mainView null and the next line throws a NullReferenceException.
            _mainView = source as IMainView;
            // Both disconnect events bring the welcome view back, whichever end of the connection
            // closed.
            _mainView.OnDisconnect += ClientDisconnected;
            _mainView.OnDisconnected += ServerDisconnected;
            _mainView.OnGameOver += GameOver;
        }

        /// <summary>
        /// handles the event of the client server disconnecting
        /// </summary>
        private void ClientDisconnected(object source, EventArgs e)
        {
            _view.ShowView();
        }

        /// <summary>
        /// handles the event of the host server disconnecting
        /// </summary>
        private void ServerDisconnected(object source, EventArgs e)
        {
            _view.ShowView();
        }

        /// <summary>
        /// Handles the event of gameOver
        /// </summary>
        private void GameOver(object source, EventArgs e)
        {
        }
        /// <summary>
        /// Shows the WelcomeView.
        /// </summary>
        /// <param name="source"> The Object which sent the event.</param>
        /// <param name="e"> Event arguments.</param>
        private void ShowWelcomeWindow(object source, EventArgs e)
        {
            _view.ShowView();
        }
        /// <summary>
        /// Shut down the application
        /// </summary>
        /// <param name="source"> The Object which sent the event.</param>
        /// <param name="e"> Event arguments.</param>
        private void ExitProgram(object source, EventArgs e)
        {
            // Exits the whole application, not just the welcome view, closing any other open
            // forms.
            Application.Exit();
        }
    }
}
