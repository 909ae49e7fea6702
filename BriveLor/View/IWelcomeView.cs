/*
 * Contract for the start screen: three button events, plus showing and hiding it.
 */
using System;
using System.Windows.Forms;

namespace BriveLor.View
{
    interface IWelcomeView
    {
        event EventHandler OnHost;
        event EventHandler OnJoin;
        event EventHandler OnQuit;

        void HideView();
        void ShowView();
    }
}
