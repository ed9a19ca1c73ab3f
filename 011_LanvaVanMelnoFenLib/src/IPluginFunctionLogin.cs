/*
 * Plugin contract with a Login method and a UserLoggedIn event.
 */
using System;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginFunctionLogin : IPlugin
    {
        void Login();

        event EventHandler UserLoggedIn;
    }
}
