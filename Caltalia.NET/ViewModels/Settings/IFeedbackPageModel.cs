/*
 * Supplies a feedback subject and builds a feedback template string.
 */
namespace Caltalia.NET.ViewModels.Settings
{
    public interface IFeedbackPageModel
    {
        string FeedbackSubject { get; }

        string BuildFeedbackTemplate();
        
    }
}
