/*
 * Extends the base page model with a login URL, a loading state, a token command, a navigation
 * callback and cookie clearing.
 */
using System;
using System.Windows.Input;

namespace Caltalia.NET.ViewModels
{
    public interface ILoginPageModel : Caltalia.XF.ViewModels.IBasePageModel
    {
        string LoginUrl { get; }
        bool Loading { get; }
        bool FSL { get; set; }
        Action Navigated { get; }
        ICommand GetTokenCommand { get; }
        void ClearCookies();
    }
}
