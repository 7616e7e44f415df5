namespace Caltalia.Core.Helpers
{
    public interface IPrivacyPolicyHelper
    {
        /// <summary>
        /// The privacy policy shipped with the app, as HTML.
        /// </summary>
        string GetPrivacyPolicy();
    }
}
