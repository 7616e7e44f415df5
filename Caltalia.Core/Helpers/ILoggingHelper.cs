namespace Caltalia.Core.Helpers
{
    public interface ILoggingHelper
    {
        /// <summary>
        /// Tells the analytics service who is signed in, or that nobody is.
        /// </summary>
        void UpdateUserIdentity();
    }
}
