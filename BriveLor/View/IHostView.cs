/*
 * Contract for the host-game form: settings are read and written as strings, button actions arrive
 * as events, and choice lists are filled through the Add methods.
 */
using System;
using System.Windows.Forms;

namespace BriveLor.View
{
    interface IHostView
    {
        string PlayerName { get; set; }
        string Port { get; set; }
        string Password { get; set; }
        string MaxPlayers { get; set; }
        string Language { get; set; }
        string ShortLanguage { get; }
        string GameTimeLimit { get; set; }
        string TurnTimeLimit { get; set; }

        event EventHandler OnDefault;
        event EventHandler OnCancel;
        event EventHandler OnHost;
        event EventHandler OnMainViewCreated;

        void MainViewCreated(IMainView mainView);
        void AddMaxPlayersLimit(string count);
        /// <summary>
        /// Takes a display name and a short form; ShortLanguage has no setter, unlike Language.
        /// </summary>
        void AddLanguage(string lang, string shortLang);
        void AddTurnTimeLimit(string minutes);
        void AddGameTimeLimit(string minutes);
        void CloseView();
    }
}
