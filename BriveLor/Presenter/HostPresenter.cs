using System;
using System.Windows.Forms;
using BriveLor.View;
using BriveLor.Properties;
using BriveLorNetworkEngine;
using EvvaFen;

namespace BriveLor.Presenter
{
    /// <summary>
    /// Fills the host form's choices and hosts a game with its settings: a server with a new game,
    /// the host's own client connected to it, and the game window.
    /// </summary>
    class HostPresenter
    {
        /// <summary>
        /// The port a game is hosted on, and joined at, unless the player gives another.
        /// </summary>
        public const int DefaultPort = 7777;

        private IHostView _view;

        public HostPresenter(IHostView view)
        {
            _view = view;
            _view.OnDefault += new EventHandler(SetDefaultPort);
            _view.OnHost += new EventHandler(Host);
            _view.OnCancel += new EventHandler(Cancel);

            for (int count = 2; count <= 4; count++)
            {
                _view.AddMaxPlayersLimit(count.ToString());
            }
            _view.AddLanguage(Strings.HostGameLanguageEnglish, "en");
            _view.AddLanguage(Strings.HostGameLanguageSwedish, "sv");
            _view.AddGameTimeLimit(Strings.HostGameTimeUnlimited);
            foreach (int minutes in new int[] { 1, 2, 5, 10, 15, 30, 60 })
            {
                _view.AddGameTimeLimit(TimeLimitText(minutes));
            }
            _view.AddTurnTimeLimit(Strings.HostGameTimeUnlimited);
            foreach (int minutes in new int[] { 1, 2, 3, 5 })
            {
                _view.AddTurnTimeLimit(TimeLimitText(minutes));
            }
            _view.MaxPlayers = "4";
            _view.Language = Strings.HostGameLanguageEnglish;
            _view.GameTimeLimit = Strings.HostGameTimeUnlimited;
            _view.TurnTimeLimit = Strings.HostGameTimeUnlimited;
            _view.Port = DefaultPort.ToString();
        }

        /// <summary>
        /// "1 minute", "5 minutes" and so on.
        /// </summary>
        private static string TimeLimitText(int minutes)
        {
            return minutes + " " + (minutes == 1 ? Strings.HostGameTimeUnit : Strings.HostGameTimeUnits);
        }

        /// <summary>
        /// The minutes of a time limit text; Unlimited gives 0.
        /// </summary>
        private static int TimeLimitMinutes(string text)
        {
            int minutes;
            int.TryParse(text.Split(' ')[0], out minutes);
            return minutes;
        }

        private void SetDefaultPort(object source, EventArgs e)
        {
            _view.Port = DefaultPort.ToString();
        }

        private void Cancel(object source, EventArgs e)
        {
            _view.CloseView();
        }

        /// <summary>
        /// A port that is not a number, or that cannot be listened on, is reported and the form
        /// stays open. The game window is created before the client connects, so its presenter
        /// sees everything the server sends.
        /// </summary>
        private void Host(object source, EventArgs e)
        {
            int port;
            Server server = null;
            if (int.TryParse(_view.Port, out port))
            {
                Game game = new Game(_view.ShortLanguage, TimeLimitMinutes(_view.GameTimeLimit), TimeLimitMinutes(_view.TurnTimeLimit));
                server = new Server(port, game, int.Parse(_view.MaxPlayers), _view.Password);
            }
            if (server == null || !server.Start())
            {
                MessageBox.Show(Strings.ErrorServerFailedToStart, Strings.ErrorTitle);
                return;
            }

            ClientTransceiver client = new ClientTransceiver(_view.PlayerName, _view.Password);
            _view.MainViewCreated(new MainView(server, client));
            _view.CloseView();
            client.Connect("127.0.0.1", port);
        }
    }
}
