using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caltalia.NET.Domain;
using Caltalia.NET.Helpers;
using Caltalia.NET.Helpers.TaskStatus;
using Caltalia.NET.Repositories;
using Caltalia.NET.Resx;
using Caltalia.NET.WebHelpers;
using Caltalia.NET.WebHelpers.DTO;
using Caltalia.Core.Helpers;
using Caltalia.XF.Helpers;
using AutoMapper;

namespace Caltalia.NET.Managers
{
    /// <summary>
    /// Runs one full data sync from the web helpers into the local repositories, starting whenever
    /// a "RequestSync" message arrives or Sync is called directly. It pairs fetch helpers with
    /// repositories, uses the mapper to turn DTOs into domain records, and announces each finished
    /// area through messaging so the UI can refresh.
    /// </summary>
    public class SyncManager: ISyncManager, IDisposable
    {
        /// <summary>
        /// Web helpers fetch from the server, repositories hold the local copies, and the mapper
        /// converts between them; the four sub-sync managers run their own passes inside Sync.
        /// </summary>
        IMapper _mapper;
        ITokenHelper _tokenHelper;
        ITokenRepository _tokenRepository;
        ISiteConfigSyncManager _siteConfigSyncManager;
        ISchoolPostSyncManager _schoolPostSyncManager;
        ITimetableSyncManager _timetableSyncManager;
        IGroupsSyncManager _groupsSyncManager;
        IAppStylesWebHelper _appStylesWebHelper;
        IBookmarksWebHelper _bookmarksWebHelper;
        IMessagesWebHelper _messagesWebHelper;
        IChildrenWebHelper _childrenWebHelper;
        IRubricWebHelper _rubricWebHelper;
        IAppStylesRepository _appStylesRepository;
        IBookmarksRepository _bookmarksRepository;
        IMessagesRepository _messagesRepository;
        IChildrenRepository _childrenRepository;
        IRubricsRepository _rubricsRepository;
        ITasksRepository _tasksRepository;
        ITaskRecipientsRepository _taskRecipientsRepository;
        ITaskResponseRepository _taskResponseRepository;
        ITaskClassesRepository _taskClassesRepository;
        ITaskStatusHelper _taskStatusHelper;
        IMessagingHelper _messagingHelper;
        IContainerHelper _containerHelper;
        ILog _log;

        /// <summary>
        /// A semaphore with one slot, so only one Sync pass runs at a time; a second request waits
        /// and then runs its own complete pass after the first releases.
        /// </summary>
        private SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private bool _retrySync;

        public SyncManager(IMapper mapper, ITokenHelper tokenHelper, ITokenRepository tokenRepository,
            ISiteConfigSyncManager siteConfigSyncManager, ISchoolPostSyncManager schoolPostSyncManager, ITimetableSyncManager timetableSyncManager, IGroupsSyncManager groupsSyncManager, IAppStylesWebHelper appStylesWebHelper, IAppStylesRepository appStylesRepository,
                           IBookmarksWebHelper bookmarksWebHelper, IMessagesWebHelper messagesWebHelper, IChildrenWebHelper childrenWebHelper, IRubricWebHelper rubricWebHelper, IBookmarksRepository bookmarksRepository,
                           IMessagesRepository messagesRepository, IChildrenRepository childrenRepository, IRubricsRepository rubricsRepository, ITasksRepository tasksRepository, ITaskRecipientsRepository taskRecipientsRepository, ITaskResponseRepository taskResponseRepository, ITaskClassesRepository taskClassesRepository, ITaskStatusHelper taskStatusHelper, IMessagingHelper messagingHelper, IContainerHelper container)
        {
            this._mapper = mapper;
            this._tokenHelper = tokenHelper;
            this._tokenRepository = tokenRepository;
            this._siteConfigSyncManager = siteConfigSyncManager;
            this._schoolPostSyncManager = schoolPostSyncManager;
            this._timetableSyncManager = timetableSyncManager;
            this._groupsSyncManager = groupsSyncManager;
            this._appStylesWebHelper = appStylesWebHelper;
            this._bookmarksWebHelper = bookmarksWebHelper;
            this._messagesWebHelper = messagesWebHelper;
            this._childrenWebHelper = childrenWebHelper;
            this._appStylesRepository = appStylesRepository;
            this._rubricWebHelper = rubricWebHelper;
            this._bookmarksRepository = bookmarksRepository;
            this._messagesRepository = messagesRepository;
            this._childrenRepository = childrenRepository;
            this._tasksRepository = tasksRepository;
            this._taskRecipientsRepository = taskRecipientsRepository;
            this._taskResponseRepository = taskResponseRepository;
            this._taskClassesRepository = taskClassesRepository;
            this._rubricsRepository = rubricsRepository;
            this._taskStatusHelper = taskStatusHelper;
            _messagingHelper = messagingHelper;
            this._containerHelper = container;            
            // The log is resolved through the container helper rather than injected, so
            // _containerHelper must already be assigned, which the line above does.
            this._log = _containerHelper.Resolve<ILog>();
            _log.I();

            // Registered here and removed in Dispose; the handler awaits Sync, so repeated
            // requests queue on the semaphore instead of overlapping.
            _messagingHelper.Subscribe(this, "RequestSync", async () =>
            {
                await this.Sync();
            });
        }

        public void Dispose()
        {
            _messagingHelper.Unsubscribe(this, "RequestSync");
        }

        /// <summary>
        /// Takes the lock, then loops until one pass completes: token refresh, app styles and site
        /// config together, then seven area syncs together, then the badge and "SyncFinished". An
        /// UnauthorizedAccessException ends the loop at once; any other exception waits two seconds
        /// and restarts the whole pass from the token check.
        /// </summary>
        public async Task Sync()
        {            
            // Awaited before the try, so the finally only releases a slot this call actually
            // acquired.
            await _lock.WaitAsync();
            try
            {
                var retryCount = 0;
                var completed = false;
                while (completed == false)
                {
                    try
                    {
                        _log.I();

                        var token = await _tokenRepository.FetchAsync();
                        // With no stored token or secret, Sync returns without syncing and without
                        // sending "SyncFinished"; the finally still releases the lock.
                        if (token == null || token.Secret == null)
                        {
                            return;
                        }

                        await UpdateToken();

                        // The second batch starts only after both of these complete, and an
                        // exception in either skips everything after it for this attempt.
                        await Task.WhenAll(SyncAppStyles(), _siteConfigSyncManager.Sync());

                        // WhenAll lets all seven run to the end, then rethrows one of their
                        // exceptions, which picks the catch below; a retry repeats every area,
                        // including those that already succeeded.
                        await Task.WhenAll(_schoolPostSyncManager.Sync(), _timetableSyncManager.Sync(), _groupsSyncManager.Sync(), SyncBookmarks(), SyncMessages(), SyncChildren(), SyncTasks());

                        // Runs after bookmarks and messages are stored, so the unread counts
                        // include the data just fetched.
                        await UpdateBadge();

                        await Task.Delay(250); //Workaround for android case-sensitivy badge bug

                        _messagingHelper.Send("SyncFinished");

                        completed = true;

                        break;
                    }
                    #pragma warning disable 168
                    catch (System.UnauthorizedAccessException e)
                    {
                        _log.I(e);
                        _log.I(e.StackTrace);
                        _log.E(e);
                        // The notification is sent and the method returns, so this failure is not
                        // retried.
                        _messagingHelper.Send("UnauthorizedAccessException");
                        return;
                    }
                    catch (Exception e)
                    {
                        // Logging and the progress message have their own try, so an error while
                        // reporting cannot escape the catch block and end the retry loop.
                        try
                        {
                            _log.I($"{nameof(Exception)} occurred, retrying with a delay... retry count {retryCount}");
                            _log.I(e);
                            _log.I(e.Message);
                            _log.I(e.InnerException);
                            // Adds one dot per earlier retry to "Retrying..." before translating
                            // it; with retryCount 2 the text is "Retrying" followed by five dots.
                            _messagingHelper.Send("SyncProgress", ("Retrying..." + new string('.', retryCount)).T());
                        }
                        catch (Exception exception)
                        {
                            _log.I("Retry logging exception");
                            _log.I(exception);
                            _log.I(exception.Message);
                        }
                        #pragma warning restore 168

                        // retryCount is only used in the log and progress text; it never ends the
                        // loop.
                        await Task.Delay(2000);
                        retryCount++;
                    }
                }
            }
            finally
            {
                _lock.Release();
            }

        }

        /// <summary>
        /// Sets the platform badge to the unread total across both repositories; with 3 unread
        /// bookmarks and 2 unread messages the badge shows 5.
        /// </summary>
        private async Task UpdateBadge()
        {
            var platformHelper = this._containerHelper.Resolve<IPlatformHelper>();

            var bookmarks = await this._bookmarksRepository.FetchAllAsync();
            var messages = await this._messagesRepository.FetchAllAsync();

            platformHelper.SetBadge(bookmarks.Count(b => !b.Read) + messages.Count(m => !m.Read));
        }

        /// <summary>
        /// Refreshes app styles at most once per 24 hours, using the stored LastSync. With no
        /// stored record, a placeholder dated decades back forces a fetch. A LastSync 30 hours old
        /// triggers a fetch; one 10 hours old does nothing and sends no "AppStylesUpdated".
        /// </summary>
        private async Task SyncAppStyles()
        {
            _log.I();
            
            var appStyles = await _appStylesRepository.FetchAsync();
            if (appStyles == null)
            {
                appStyles = new AppStyles();
                appStyles.LastSync = new DateTime(1990, 1, 1);
            }

            if ((DateTime.Now - appStyles.LastSync).TotalHours > 24)
            {
                var dto = await _appStylesWebHelper.FetchAsync();
                // When the fetch yields nothing, the existing or placeholder styles are kept but
                // still stamped and saved, so the next fetch waits another 24 hours.
                if (dto != null)
                {
                    appStyles = _mapper.Map<AppStyles>(dto);
                }

                appStyles.LastSync = DateTime.Now;

                await _appStylesRepository.SaveAsync(appStyles);

                // The message carries the primary color only when branding is enabled; otherwise
                // it carries an empty array. The logo is fetched only when a URL is given.
                if (dto != null && dto.BrandingEnabled)
                {
                    if (dto.SchoolLogoURL != null)
                    {
                        await _appStylesWebHelper.FetchSchoolLogoImageAsync(dto.SchoolLogoURL);
                    }
                    _messagingHelper.Send("AppStylesUpdated", new[] { dto.PrimaryColor });
                }
                else
                {
                    _messagingHelper.Send("AppStylesUpdated", new string[0]);
                }
            }
        }

        /// <summary>
        /// Passes the stored secret to the token helper. A missing token or an empty secret skips
        /// the update; an empty string passes the null check in Sync and is stopped here.
        /// </summary>
        private async Task UpdateToken()
        {
            _log.I();

            var token = await _tokenRepository.FetchAsync();
            if (token == null)
            {
                token = new Token();
            }

            if (!string.IsNullOrEmpty(token.Secret))
            {
                await _tokenHelper.UpdateAsync(new TokenResult { Secret = token.Secret });
            }
        }

        /// <summary>
        /// Replaces all local bookmarks. The fetch finishes before the delete, so a failed fetch
        /// leaves the old rows in place. A failure while saving leaves a partial set until the
        /// retry rewrites it, and a null result makes the foreach throw, which also triggers a
        /// retry.
        /// </summary>
        private async Task SyncBookmarks()
        {
            _log.I();

            var bookmarks = await _bookmarksWebHelper.FetchAsync();            

            await _bookmarksRepository.DeleteAllAsync();
            foreach (var bookmark in bookmarks)
            {
                await _bookmarksRepository.SaveAsync(_mapper.Map<Domain.Bookmark>(bookmark));
            }
            _messagingHelper.Send("BookmarksUpdated");
        }

        /// <summary>
        /// Same replace-all pattern as SyncBookmarks, applied to messages.
        /// </summary>
        private async Task SyncMessages()
        {
            _log.I();

            var messages = await _messagesWebHelper.FetchAsync();            

            await _messagesRepository.DeleteAllAsync();
            foreach (var message in messages)
            {
                await _messagesRepository.SaveAsync(_mapper.Map<Domain.Message>(message));
            }
            _messagingHelper.Send("MessagesUpdated");
        }

        /// <summary>
        /// Stores every child first, then fetches profile images one by one by Guid. An image
        /// failure therefore still leaves the child records saved, and "ChildrenUpdated" is sent
        /// only after all images.
        /// </summary>
        private async Task SyncChildren()
        {
            _log.I();

            var children = await _childrenWebHelper.FetchAsync();

            await _childrenRepository.DeleteAllAsync();
            foreach (var child in children)
            {
                await _childrenRepository.SaveAsync(_mapper.Map<Domain.Child>(child));
            }

            foreach (var child in children)
            {
                await _childrenWebHelper.FetchProfileImageAsync(child.Guid);
            }

            _messagingHelper.Send("ChildrenUpdated");
        }

        /// <summary>
        /// Each mapped attachment then has the task DTO's fields copied onto it by the two-argument
        /// Map, and is stored through the tasks repository. A null attachment list stores nothing.
        /// </summary>
        private async Task SaveFileAttachments(ITasksWebHelper tasksWebHelper, TaskDTO dto)
        {
            if (dto.FileAttachments == null)
            {
                return;
            }

            var attachments = _mapper.Map<FileAttachment[]>(dto.FileAttachments);
            foreach (var attachment in attachments)
            {
                _mapper.Map(dto, attachment);

                await _tasksRepository.SaveAsync(attachment);
            }
        }

        /// <summary>
        /// Same as SaveFileAttachments, for page attachments.
        /// </summary>
        private async Task SavePageAttachments(TaskDTO dto)
        {
            if (dto.PageAttachments == null)
            {
                return;
            }

            var attachments = _mapper.Map<PageAttachment[]>(dto.PageAttachments);
            foreach (var attachment in attachments)
            {
                _mapper.Map(dto, attachment);
                await _tasksRepository.SaveAsync(attachment);
            }
        }

        /// <summary>
        /// Incrementally fetches tasks changed since the newest stored response date and saves them
        /// inside a transaction. The transaction is committed every five tasks and once more in the
        /// finally. The progress field records the last step reached, and the finally logs it.
        /// </summary>
        private async Task SyncTasks()
        {
            var progress = 0;
            this._tasksRepository.BeginTransaction();
            try
            {
                _log.I();

                progress = 1;

                this._messagingHelper.Send("SyncProgress", "Fetching tasks".T());
            
                // When no response date is stored, the search starts 100 years before today, so
                // the first sync requests every task.
                var searchDate = DateTime.Now.Date.AddYears(-100);
                var lastResponseDate = await _taskRecipientsRepository.GetLastResponseDate();

                progress = 2;

                if (lastResponseDate != null)
                {
                    searchDate = lastResponseDate.Value;
                }

                progress = 3;

                var tasksWebHelper = _containerHelper.Resolve<ITasksWebHelper>();
                _log.I($"Search date: {searchDate}");
                var tasks = await tasksWebHelper.FetchAsync(searchDate);
                if (tasks == null)
                {
                    // A null result returns here; the finally still commits and logs progress 3,
                    // and "TasksUpdated" is not sent.
                    return;
                }

                _log.I($"Task count: {tasks.Length}");

                progress = 4;

                // A hidden task that exists locally has its task row and recipient rows deleted;
                // every hidden task is then removed from the array, so counts and saving cover
                // only visible tasks.
                if (tasks.Any(t => t.HiddenFromParentPortal))
                {
                    foreach (var dto in tasks.Where(t => t.HiddenFromParentPortal))
                    {
                        if (await this._tasksRepository.FetchById(dto.Id) != null)
                        {
                            await this._tasksRepository.DeleteAsync(dto.Id);
                            await this._taskRecipientsRepository.DeleteAllByTaskIdAsync(dto.Id);
                        }
                    }

                    tasks = tasks.Where(t => !t.HiddenFromParentPortal).ToArray();
                }

                // The "0 of N" progress message uses the visible task count.
                _messagingHelper.Send("SyncProgress", string.Format("Saving tasks ({0} of {1})".T(), "0", tasks.Length));

                var count = 0;

                // For each task, takes the latest of its SetDate and every response's
                // CreatedTimestamp. A task set on day 1 with responses on days 3 and 5 gets day 5.
                // A task with neither gets DateTime.MinValue and sorts first.
                var times = new Dictionary<TaskDTO, DateTime>();
                foreach (var task in tasks)
                {
                    var max = task.SetDate.HasValue ? task.SetDate.Value : DateTime.MinValue;
                    if (task.RecipientsResponses != null)
                    {
                        foreach (var recipientresponses in task.RecipientsResponses)
                        {
                            if (recipientresponses.Responses != null
                                && recipientresponses.Responses.Length > 0)
                            {
                                var newLastResponse = recipientresponses.Responses.Max(r => r.CreatedTimestamp);
                                if (newLastResponse > max)
                                {
                                    max = newLastResponse;
                                }
                            }
                        }
                    }

                    times[task] = max;
                }

                // Tasks are saved in order of that latest activity, oldest first.
                foreach (var dto in times.OrderBy(p => p.Value).Select(p => p.Key))
                {
                    count++;
                    // count is incremented before this check, so the commit at counts 5 and 10
                    // happens before those tasks are processed. With 12 tasks, tasks 1–4 are
                    // committed first, then 5–9, and 10–12 in the finally.
                    if (count % 5 == 0)
                    {
                        _messagingHelper.Send("SyncProgress", string.Format("Saving tasks ({0} of {1})".T(), count, tasks.Length));
                    }

                    // Commit every 5 tasks to update the UI
                    if (count % 5 == 0)
                    {
                        this._tasksRepository.CommitTransaction();
                        this._tasksRepository.BeginTransaction();
                    }

                    // Save task even when response does not exist, so tasks can stil be displayed set by teacher
                    if (dto.RecipientsResponses != null)
                    {
                        // Reached only when RecipientsResponses is non-null; a task whose
                        // RecipientsResponses is null is counted but nothing from it is stored.
                        progress = 5;
                        await SaveFileAttachments(tasksWebHelper, dto);
                        await SavePageAttachments(dto);

                        progress = 6;
                        // Runs before the task itself is saved, because SaveMarkedRubrics can set
                        // dto.AssessmentType, and that value must already be on the DTO when it is
                        // mapped below.
                        foreach (var recipientsResponses in dto.RecipientsResponses)
                        {
                            if (_mapper.Map<Domain.TaskResponse[]>(recipientsResponses.Responses).Any(d =>
                                d.EventType != null && d.EventType.Equals("mark-and-grade")))
                            {
                                await SaveMarkedRubrics(tasksWebHelper, dto, recipientsResponses.Principal.Guid);
                            }
                        }

                        progress = 7;
                        await _tasksRepository.SaveAsync(_mapper.Map<TaskDomain>(dto));

                        progress = 8;
                        // The rubric definition is fetched by task id only when the task names
                        // one.
                        if (dto.RubricId != null)
                        {
                            await SyncRubricAsync(dto.Id);
                        }

                        progress = 9;
                        // Stores one TaskClass per group addressee, built from the task's fields
                        // and then the addressee's.
                        if (dto.Addressees != null)
                        {
                            foreach (var addressee in dto.Addressees.Where(a => a.IsGroup))
                            {
                                var taskClass = _mapper.Map<TaskClass>(dto);
                                _mapper.Map(addressee, taskClass);
                                await _taskClassesRepository.SaveAsync(taskClass);
                            }
                        }

                        progress = 10;
                        // Recipient statuses are saved when any recipient has no responses. The
                        // per-response loop below then replaces the record of each recipient that
                        // has some.
                        if (dto.RecipientsResponses.Any(r => r.Responses == null || !r.Responses.Any()))
                        {
                            foreach (var status in dto.RecipientStatuses)
                            {
                                var recipient = _mapper.Map<TaskRecipient>(status.Principal);
                                _mapper.Map(dto, recipient);
                                _mapper.Map(status, recipient);
                                await _taskRecipientsRepository.SaveAsync(recipient);
                            }
                        }

                        progress = 11;
                        // For each recipient with responses, the raw responses are stored, then
                        // mapped again into the status helper's type to derive that recipient's
                        // state.
                        foreach (var recipient in dto.RecipientsResponses)
                        {
                            if (recipient.Responses != null && recipient.Responses.Any())
                            {
                                var responses = _mapper.Map<Domain.TaskResponse[]>(recipient.Responses);
                                foreach (var response in responses)
                                {
                                    _mapper.Map(dto, response);
                                    _mapper.Map(recipient.Principal, response);
                                    await _taskResponseRepository.SaveAsync(response);
                                }

                                var responseDetails = _mapper.Map<Helpers.TaskStatus.TaskResponse[]>(recipient.Responses);
                                foreach (var response in responseDetails)
                                {
                                    // Checked in order: the setter, then a co-owner, then a
                                    // RevertTaskToTodo response all count as teacher; anything
                                    // else counts as student. A RevertTaskToTodo by any other
                                    // author is still marked teacher.
                                    if (dto.Setter.Guid == response.AuthorGuid)
                                    {
                                        response.AuthorType = TaskResponseAuthorType.Teacher;
                                    }
                                    else if (dto.Coowners != null && dto.Coowners.Any(c => c.Guid.Equals(response.AuthorGuid)))
                                    {
                                        response.AuthorType = TaskResponseAuthorType.Teacher;
                                    }
                                    else if (response.Type == TaskResponseType.RevertTaskToTodo)
                                    {
                                        response.AuthorType = TaskResponseAuthorType.Teacher;
                                    }
                                    else
                                    {
                                        response.AuthorType = TaskResponseAuthorType.Student;
                                    }

                                    // A mark-and-grade response with no MarkOutOf takes the task's
                                    // total; with TotalMarkOutOf 20 and MarkOutOf null, it becomes
                                    // 20.
                                    if (response.Type == TaskResponseType.MarkAndGrade)
                                    {
                                        if (response.MarkOutOf == null)
                                        {
                                            response.MarkOutOf = dto.TotalMarkOutOf;
                                        }
                                    }
                                }

                                // The recipient record combines principal, task and evaluated
                                // status, and LastResponse is the latest response Date. It is
                                // saved to the same repository that supplies GetLastResponseDate
                                // at the start of SyncTasks.
                                var status = _taskStatusHelper.EvaluateStatusFlags(responseDetails.ToList());
                                var recipientState = _mapper.Map<TaskRecipient>(recipient.Principal);
                                _mapper.Map(dto, recipientState);
                                _mapper.Map(status, recipientState);
                                recipientState.LastResponse = responseDetails.Max(r => r.Date);
                                await _taskRecipientsRepository.SaveAsync(recipientState);
                            }
                        }

                        progress = 12;
                    }
                }

                progress = 13;
                _messagingHelper.Send("TasksUpdated");

                // Final response for final progress message update
                _messagingHelper.Send("SyncProgress", string.Format("Saving tasks ({0} of {1})".T(), tasks.Length, tasks.Length));
                progress = 14;
            }
            finally
            {
                // Commits on every exit: normal end, early return or exception. Tasks saved before
                // a failure therefore stay stored while Sync retries.
                this._tasksRepository.CommitTransaction();
                this._log.I($"Progress {progress}");
            }
        }

        /// <summary>
        /// Fetches the marked rubric for one task and student; a null or empty result returns
        /// without changes. The first rubric's first criterion decides AssessmentType on the DTO:
        /// mark only gives 7, grade only gives 8, both give 9, and neither leaves it unchanged.
        /// Each mapped rubric is then stamped with the student's Guid and saved.
        /// </summary>
        private async Task SaveMarkedRubrics(ITasksWebHelper tasksWebHelper, TaskDTO task, string userGuid)
        {
            var markedRubric = await tasksWebHelper.FetchMarkedRubric(task.Id, userGuid);

            if (markedRubric == null)
            {
                return;
            }

            if (markedRubric.Length == 0)
            {
                return;
            }

            var isMark = markedRubric[0].CriteriaAssessment[0].Mark != null;
            var isGrade = markedRubric[0].CriteriaAssessment[0].Grade != null;

            if (isMark && !isGrade)
            {
                task.AssessmentType = 7;
            }

            if (isGrade && !isMark)
            {
                task.AssessmentType = 8;
            }

            if (isMark && isGrade)
            {
                task.AssessmentType = 9;
            }

            var rubrics = _mapper.Map<MarkedRubric[]>(markedRubric);
            foreach (var rubric in rubrics)
            {
                rubric.StudentId = userGuid;
                await _rubricsRepository.SaveAsync(rubric);
            }
        }

        /// <summary>
        /// Fetches the rubric definition for the task id and saves its mapped copy; a null result
        /// saves nothing.
        /// </summary>
        private async Task SyncRubricAsync(string taskId)
        {
            var rubric = await _rubricWebHelper.FetchAsync(taskId);

            if (rubric == null)
            {
                return;
            }

            var domain = _mapper.Map<Rubric>(rubric);
            await _rubricsRepository.SaveAsync(domain);
        }
    }
}
