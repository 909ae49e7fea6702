/*
 * Contract for the join-game form: connection details travel as strings, button actions arrive as
 * events, and AddIPAddress supplies addresses.
 */
using System;

namespace BriveLor.View
{
    interface IJoinView
    {
        string PlayerName { get; set; }
        string IPAddress { get; set; }
        string Port { get; set; }
        string Password { get; set; }

        event EventHandler OnCancel;
        event EventHandler OnJoin;
        event EventHandler OnDefaultPort;
        event EventHandler OnMainViewCreated;

        void AddIPAddress(string address);
        void MainViewCreated(IMainView mainView);
        void CloseView();
    }
}
