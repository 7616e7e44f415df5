/*
 * Represents one event in a task's response history, carrying its marks, rubric, description, file
 * and attachment data, and opens or downloads the files and pages it refers to. The event's own
 * file is handled through ITaskResponseFileHelper and keyed by EventGuid, FileResourceId and
 * Filename. Attachments are looked up by name under local application data. Downloads raise
 * property changes so bound views re-read FileExists or FileAttachments. Attachment download and
 * page opening resolve their services from the container at call time, and OpenPage needs
 * Navigation to be set first.
 */
using System;
using Caltalia.Core.Helpers;
using Caltalia.Core.ViewModels;
using Caltalia.NET.Helpers;
using Caltalia.NET.WebHelpers;
using Caltalia.XF.Pages.CaltaliaWebView;
using Caltalia.XF.ViewModels.CaltaliaWebView;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caltalia.NET.ViewModels.Tasks
{
    public class TaskResponseModel : BaseViewModel
    {
        ITaskResponseFileHelper _taskResponseFileHelper;
        IFileHelper _fileHelper;
        IFileViewer _fileViewer;
        IContainerHelper _containerHelper;

        public INavigation Navigation { get; set; }

        //common
        public DateTime Date { get; set; }
        public string EventType { get; set; }
        public string EventGuid { get; set; }

        public string TaskId { get; set; }
        public string TaskTitle { get; set; }

        public string AuthorName { get; set; }
        public DateTime DueDate { get; set; }

        public string MarkGrade { get; set; }
        public double? MarkMark { get; set; }

        public double? MarkOutOf { get; set; }
        public double? AssessmentMarkMax { get; set; }
        public string RubricAssessmentType { get; set; }

        // file
        public string Filename { get; set; }
        public string FullFileNamePath
        {
            get
            {
                // Joins the guid, the resource id and the file name with hyphens, for example
                // "abc-42-report.pdf".
                return $"{EventGuid}-{FileResourceId}-{Filename}";
            }
        }
        public long FileResourceId { get; set; }
        public string FileType { get; set; }

        // page
        public bool HasDescription { get; set; }
        public string Description { get; set; }

        public string TaskDescriptionHtml { get; set; }
        public bool TaskSimpleDescription { get; set; }
        public bool TaskDescriptionContainsQuestions { get; set; }
        public string TaskDescriptionPageUrl { get; set; }

        // rubric
        public string RubricTitle { get; set; }

        public bool HasRubric
        {
            get
            {
                // Needs at least one rubric criterion. For "set-task" that is enough, for
                // "mark-and-grade" at least one selected criterion is also required, and any other
                // event type gives false.
                return RubricCriteria.Count > 0 && (EventType.Equals("set-task") || (EventType.Equals("mark-and-grade") && SelectedCriteria.Count > 0));
            }
        }

        public string MarkOutOfText
        {
            get
            {
                // MarkOutOf is preferred over AssessmentMarkMax, a missing mark shows "0", and the
                // maximum is rounded to a whole number.
                if (MarkOutOf.HasValue)
                    return $"{(MarkMark.HasValue ? MarkMark.ToString() : "0")}/{(MarkOutOf.HasValue ? MarkOutOf.Value.ToString("0") : null)}";
                return $"{(MarkMark.HasValue ? MarkMark.ToString() : "0")}/{(AssessmentMarkMax.HasValue ? AssessmentMarkMax.Value.ToString("0") : null)}";
            }
        }

        public string MarkPercent
        {
            get
            {
                // Floors the mark over MarkOutOf, or else over AssessmentMarkMax. Without a mark
                // or any maximum, it returns an empty string.
                if (MarkMark.HasValue == false)
                    return "";

                if (MarkOutOf.HasValue)
                    return Math.Floor((MarkMark.Value * 100) / MarkOutOf.Value).ToString("0") + "%";
                else if (AssessmentMarkMax.HasValue)
                    return Math.Floor((MarkMark.Value * 100) / AssessmentMarkMax.Value).ToString("0") + "%";
                return "";
            }
        }

        public Dictionary<string, List<string>> RubricCriteria { get; set; } = new Dictionary<string, List<string>>();
        public List<string> RubricLevels { get; set; } = new List<string>();
        /// <summary>
        /// Has no setter, so callers fill this dictionary in place. HasRubric counts its entries
        /// for mark-and-grade events.
        /// </summary>
        public Dictionary<string, int> SelectedCriteria { get; } = new Dictionary<string, int>();

        public Dictionary<string, long> FileAttachments { get; private set; } = new Dictionary<string, long>();
        public Dictionary<long, string> PageAttachments { get; private set; } = new Dictionary<long, string>();

        public TaskResponseModel(ITaskResponseFileHelper taskResponseFileHelper, IFileHelper fileHelper, IFileViewer fileViewer, IContainerHelper containerHelper)
        {
            _taskResponseFileHelper = taskResponseFileHelper;
            _fileHelper = fileHelper;
            _fileViewer = fileViewer;
            _containerHelper = containerHelper;
        }

        public bool FileExists
        {
            get 
            {
                // Asks the helper on every read, and the answer is not cached.
                return _taskResponseFileHelper.FileExists(EventGuid, FileResourceId, Filename);
            }
        }

        public bool AttachmentExists(string filename)
        {
            // Uses the same LocalApplicationData path that OpenFile(fileName, title) opens, so a
            // true result means that OpenFile finds the file there.
            return _fileHelper.FileExists(_fileHelper.PathCombine(_fileHelper.LocalApplicationData, filename));
        }

        public async Task DownloadFile()
        {
            await _taskResponseFileHelper.DownloadFileAsync(EventGuid, FileResourceId, Filename);
            // Raises the change so bindings re-read FileExists after the download.
            DoPropertyChanged("FileExists");
        }
        public async Task DownloadAttachment(string taskId, long resourceId, string fileName)
        {
            ITasksWebHelper tasksWebHelper = _containerHelper.Resolve<ITasksWebHelper>();
            await tasksWebHelper.DownloadFileAsync(taskId, resourceId, fileName);
            // Notifies views of FileAttachments so they re-check attachment presence after the
            // download.
            DoPropertyChanged("FileAttachments");
        }
        public void OpenFile()
        {
            // Does nothing until the file has been downloaded.
            if (!FileExists)
                return;

            // The returned task is not awaited, so this method returns before the file has
            // finished opening.
            _taskResponseFileHelper.OpenFileAsync(EventGuid, FileResourceId, Filename);
        }

        public void OpenFile(string fileName, string title)
        {
            string path = _fileHelper.PathCombine(_fileHelper.LocalApplicationData, fileName);

            _fileViewer.OpenFile(title, path);
        }

        public async Task OpenPage(long pageId, string title)
        {
            IUrlBuilder urlBuilder = _containerHelper.Resolve<IUrlBuilder>();

            ICaltaliaWebViewPageModel model = _containerHelper.Resolve<ICaltaliaWebViewPageModel>();
            model.Title = title;
            // The session URL is built from a relative page address that carries the page id as a
            // query value.
            model.FullUrl = await urlBuilder.BuildSessionUrlAsync($"/page.aspx?id={pageId}");

            // The page is resolved and pushed on the main thread, and Navigation must already be
            // set.
            Device.BeginInvokeOnMainThread(() =>
            {
                ICaltaliaWebViewPage page = _containerHelper.Resolve<ICaltaliaWebViewPage>();
                Navigation.PushAsync((Page)page);
            });
        }
    }
}
