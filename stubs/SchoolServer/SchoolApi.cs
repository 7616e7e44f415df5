// Stand-in for the school's web server and the directory host: answers each call the app makes, computed from SchoolData and the request.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Stubs.School
{
    /// <summary>
    /// Status, type and body of an answer; it is worked out under the data's lock and written after.
    /// </summary>
    internal sealed class SchoolReply
    {
        public int Status { get; set; } = 200;
        public string ContentType { get; set; }
        public byte[] Body { get; set; } = new byte[0];
        public string Location { get; set; }
    }

    /// <summary>
    /// A signed-in web session: the values of its three session cookies.
    /// </summary>
    internal sealed class WebSession
    {
        public string Id { get; set; }
        public string SecureA { get; set; }
        public string SecureB { get; set; }
        public string UserGuid { get; set; }
    }

    internal sealed class SchoolApi
    {
        private delegate SchoolReply Answerer(HttpContext ctx, string body, Match match, IssuedToken token);

        private readonly SchoolData _data;
        private readonly List<WebSession> _sessions = new List<WebSession>();
        private readonly (string Method, Regex Path, bool NeedsToken, Answerer Answer)[] _routes;

        public SchoolApi(SchoolData data)
        {
            _data = data;
            _routes = new (string, Regex, bool, Answerer)[]
            {
                ("GET", Path("/login/api/loginui"), false, (c, b, m, t) => SignInPage(null)),
                ("GET", Path("/login/signin"), false, SignIn),
                ("GET", Path("/login/api/gettoken"), false, GetToken),
                ("GET", Path("/login/api/updatetoken"), true, UpdateToken),
                ("GET", Path("/login/api/deletetoken"), true, DeleteToken),
                ("GET", Path("/login/api/getsession"), false, GetSession),
                ("POST", Path("/_api/1\\.0/graphql"), true, GraphQL),
                ("POST", Path("/profilepic\\.aspx"), true, ProfilePicture),
                ("GET", Path("/_api/1\\.0/tasks/([^/]+)/attachments/(\\d+)"), true, TaskAttachment),
                ("GET", Path("/_api/1\\.0/tasks/responses/([^/]+)/latest/files/(\\d+)"), true, SentFile),
                ("POST", Path("/_api/1\\.0/tasks/([^/]+)/mark_as_read"), true, MarkAsRead),
                ("POST", Path("/api/v2/apps/tasks/ids/filterby"), true, TaskIdsByWatermark),
                ("POST", Path("/api/v2/apps/tasks/byIds"), true, TasksByIds),
                ("POST", Path("/api/v2/apps/tasks/allIds/fromDate"), true, TaskIdsBySource),
                ("POST", Path("/api/v2/apps/tasks/byAllIds"), true, TasksByAllIds),
                ("GET", Path("/api/v2/tasks/([^/]+)/rubric"), true, TaskRubric),
                ("GET", Path("/api/v2/tasks/([^/]+)/students/([^/]+)/markandgradeevents"), true, MarkAndGradeEvents),
                ("GET", Path("/api/v2/school-post/messages"), true, SchoolPostMessages),
            };
        }

        private static Regex Path(string pattern)
        {
            return new Regex("^" + pattern + "$", RegexOptions.IgnoreCase);
        }

        public async Task Handle(HttpContext ctx)
        {
            var body = "";
            if (ctx.Request.HasFormContentType)
            {
                await ctx.Request.ReadFormAsync();
            }
            else
            {
                body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            }

            SchoolReply reply;
            lock (_data)
            {
                reply = Answer(ctx, body);
            }

            ctx.Response.StatusCode = reply.Status;
            if (reply.Location != null)
            {
                ctx.Response.Headers.Location = reply.Location;
            }
            if (reply.ContentType != null)
            {
                ctx.Response.ContentType = reply.ContentType;
            }
            await ctx.Response.Body.WriteAsync(reply.Body);
        }

        private SchoolReply Answer(HttpContext ctx, string body)
        {
            var path = ctx.Request.Path.Value ?? "/";
            if (ctx.Request.Host.Host.Equals(SchoolServer.DirectoryHost, StringComparison.OrdinalIgnoreCase))
            {
                var code = Regex.Match(path, "^/appgateway/school/([^/]+)$", RegexOptions.IgnoreCase);
                return code.Success && ctx.Request.Method == "POST" ? Directory(WebUtility.UrlDecode(code.Groups[1].Value)) : Status(404);
            }

            var token = _data.Tokens.FirstOrDefault(t => t.Secret == Query(ctx, "ffauth_secret") && t.DeviceId == Query(ctx, "ffauth_device_id"));
            foreach (var route in _routes)
            {
                var match = route.Path.Match(path);
                if (!match.Success)
                {
                    continue;
                }
                if (route.Method != ctx.Request.Method)
                {
                    return Status(405);
                }
                if (route.NeedsToken && token == null)
                {
                    return Status(401);
                }
                return route.Answer(ctx, body, match, token);
            }

            return ctx.Request.Method == "GET" ? WebPage(ctx) : Status(404);
        }

        // ---- directory and sign-in ----

        private SchoolReply Directory(string code)
        {
            var known = code.Equals(_data.Code, StringComparison.OrdinalIgnoreCase);
            var response = new XElement("response",
                new XAttribute("exists", known ? "true" : "false"),
                new XAttribute("enabled", known && _data.Enabled ? "true" : "false"));
            if (known)
            {
                response.Add(new XElement("name", _data.Name), new XElement("address", _data.Address), new XElement("installationId", _data.InstallationId));
            }
            return Xml(response);
        }

        private SchoolReply SignInPage(string returnUrl)
        {
            var link = "/Login/signin" + (string.IsNullOrEmpty(returnUrl) ? "" : "?returnUrl=" + Uri.EscapeDataString(returnUrl));
            return Html("Sign in - " + _data.Name, "<p><a href=\"" + E(link) + "\">Sign in as " + E(_data.Parent.Name) + "</a></p>");
        }

        /// <summary>
        /// Signs the one parent account in: the four login cookies, then the page asked for.
        /// </summary>
        private SchoolReply SignIn(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            StartSession(ctx, _data.ParentGuid);
            var returnUrl = Query(ctx, "returnUrl");
            var onSite = returnUrl.StartsWith("/") || returnUrl.StartsWith("https://" + ctx.Request.Host.Value + "/", StringComparison.OrdinalIgnoreCase);
            return Redirect(onSite ? returnUrl : "/Login/signedin");
        }

        private SchoolReply GetToken(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var session = SessionOf(ctx);
            if (session == null)
            {
                return Status(401);
            }
            var issued = new IssuedToken { Secret = NewSecret(20), DeviceId = Query(ctx, "device_id"), UserGuid = session.UserGuid };
            _data.Tokens.Add(issued);
            return Xml(new XElement("token", new XElement("secret", issued.Secret), new XElement("user", new XAttribute("guid", issued.UserGuid))));
        }

        private SchoolReply UpdateToken(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            token.PushId = Query(ctx, "push_id");
            return Text("ok");
        }

        private SchoolReply DeleteToken(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            _data.Tokens.Remove(token);
            return Text("ok");
        }

        /// <summary>
        /// A token gets a web session and goes on to the page asked for; without one, the sign-in page.
        /// </summary>
        private SchoolReply GetSession(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var prelogin = Query(ctx, "prelogin");
            if (token == null)
            {
                return SignInPage(prelogin);
            }
            StartSession(ctx, token.UserGuid);
            return Redirect(prelogin.Length > 0 ? prelogin : "/");
        }

        private void StartSession(HttpContext ctx, string userGuid)
        {
            var session = new WebSession { Id = NewSecret(12), SecureA = NewSecret(16), SecureB = NewSecret(16), UserGuid = userGuid };
            _sessions.Add(session);
            var options = new CookieOptions { Path = "/", Secure = true, HttpOnly = true };
            ctx.Response.Cookies.Append("ASP.NET_SessionId", session.Id, options);
            ctx.Response.Cookies.Append("SessionSecureA", session.SecureA, options);
            ctx.Response.Cookies.Append("SessionSecureB", session.SecureB, options);
            ctx.Response.Cookies.Append("CaltaliaNETLoggedIn", "yes", new CookieOptions { Path = "/", Secure = true });
        }

        private WebSession SessionOf(HttpContext ctx)
        {
            var cookies = ctx.Request.Cookies;
            return _sessions.FirstOrDefault(s => cookies["ASP.NET_SessionId"] == s.Id && cookies["SessionSecureA"] == s.SecureA && cookies["SessionSecureB"] == s.SecureB);
        }

        // ---- web pages (signed in) ----

        private SchoolReply WebPage(HttpContext ctx)
        {
            var path = ctx.Request.Path.Value;
            var logo = _data.Styles.FirstOrDefault(s => s.Name == "parent-logo");
            if (logo != null && path == "/" + logo.Value)
            {
                return Bytes(_data.Logo, "image/png");
            }

            var session = SessionOf(ctx);
            if (session == null)
            {
                return SignInPage("https://" + ctx.Request.Host.Value + path + ctx.Request.QueryString.Value);
            }
            var user = _data.Person(session.UserGuid);

            if (path == "/")
            {
                return Html(_data.Name, "<p>Welcome, " + E(user.Name) + ".</p>");
            }
            if (path.Equals("/Login/signedin", StringComparison.OrdinalIgnoreCase))
            {
                return Html("Signed in", "<p>Signed in as " + E(user.Name) + ".</p>");
            }
            if (path.Equals("/page.aspx", StringComparison.OrdinalIgnoreCase))
            {
                // The app may append "%26Analytics.Pendo%3D0" to the id, so only its leading digits count.
                var id = Regex.Match(Query(ctx, "id"), "^\\d+").Value;
                var page = _data.Pages.FirstOrDefault(p => p.Id.ToString() == id);
                return page == null ? NotFound() : Html(page.Title, page.Html);
            }
            if (path.Equals("/profile", StringComparison.OrdinalIgnoreCase))
            {
                var person = _data.Person(Query(ctx, "guid"));
                return person == null ? NotFound() : Html("Profile - " + person.Name, "<p>" + E(person.Name) + "</p>");
            }
            var bookmark = _data.Bookmarks.FirstOrDefault(b => path.Equals(b.SimpleUrl, StringComparison.OrdinalIgnoreCase));
            if (bookmark != null)
            {
                bookmark.Read = true;
                return Html(bookmark.Title, bookmark.Html);
            }
            var mailbox = _data.SchoolPostPath + _data.SchoolPostMailbox;
            if (path.Equals(mailbox, StringComparison.OrdinalIgnoreCase))
            {
                var list = string.Concat(_data.SchoolPostMessages.OrderByDescending(m => m.PublishDate).Select(m => "<p><a href=\"" + E(mailbox + "/" + m.PubId) + "\">" + E(m.Title) + "</a></p>"));
                return Html("SchoolPost", list);
            }
            if (path.StartsWith(mailbox + "/", StringComparison.OrdinalIgnoreCase))
            {
                var message = _data.SchoolPostMessages.FirstOrDefault(m => mailbox + "/" + m.PubId == path);
                if (message == null)
                {
                    return NotFound();
                }
                message.ViewedAt = message.ViewedAt ?? DateTime.Now;
                return Html(message.Title, message.Html);
            }
            return NotFound();
        }

        // ---- GraphQL ----

        /// <summary>
        /// A query whose braces do not pair up cannot be parsed and is refused (400); the answer
        /// to the others is built from the words they hold.
        /// </summary>
        private SchoolReply GraphQL(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var query = ctx.Request.Form["data"].ToString();
            if (query.Count(c => c == '{') != query.Count(c => c == '}'))
            {
                return Status(400);
            }
            if (query.TrimStart().StartsWith("mutation"))
            {
                return MessagesMutation(query);
            }

            var data = new Dictionary<string, object>();
            if (Has(query, "app_styles"))
            {
                data["app_styles"] = _data.Styles.Select(s => new { value = s.Value, name = s.Name, type = s.Type, file = (string)null }).ToArray();
            }
            if (Has(query, "configuration"))
            {
                data["configuration"] = new
                {
                    week_start_day = _data.WeekStartDay,
                    weekend_days = _data.WeekendDays.ToArray(),
                    native_app_capabilities = _data.Capabilities.ToArray(),
                    notice_group_guid = _data.NoticeGroupGuid,
                    netMedia_url = _data.NetMediaUrl,
                    schoolpost_url = "https://" + ctx.Request.Host.Value + _data.SchoolPostPath
                };
            }
            var users = Regex.Match(query, "users\\s*\\(\\s*guid\\s*:\\s*\"([^\"]*)\"");
            if (users.Success)
            {
                data["users"] = Users(users.Groups[1].Value, query);
            }
            var groups = Regex.Match(query, "groups\\s*\\(\\s*guid\\s*:\\s*\"([^\"]*)\"");
            if (groups.Success)
            {
                data["groups"] = GroupsOf(groups.Groups[1].Value)
                    .Select(g => new { guid = g.Guid, sort_key = g.SortKey, name = g.Name, personal_colour = g.Colour }).ToArray();
            }
            if (Regex.IsMatch(query, "events\\s*\\("))
            {
                data["events"] = Events(Argument(query, "for_guid"), Argument(query, "start"), Argument(query, "end"));
            }
            return Json(new { data });
        }

        private static bool Has(string query, string word)
        {
            return Regex.IsMatch(query, "(?<!\\w)" + word + "(?!\\w)");
        }

        private static string Argument(string query, string name)
        {
            var m = Regex.Match(query, "(?<!\\w)" + name + "\\s*:\\s*\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// The one user asked for, with the lists the query names; only the parent account has them.
        /// </summary>
        private object[] Users(string guid, string query)
        {
            var user = _data.Person(guid);
            if (user == null || guid != _data.ParentGuid)
            {
                return new object[0];
            }

            var fields = new Dictionary<string, object>();
            if (Has(query, "bookmarks"))
            {
                fields["bookmarks"] = _data.Bookmarks.Select(b => new
                {
                    simple_url = b.SimpleUrl, deletable = b.Deletable, position = b.Position, read = b.Read, from = From(b.FromGuid),
                    type = b.Type, title = b.Title, is_form = b.IsForm, form_answered = b.FormAnswered, breadcrumb = b.Breadcrumb,
                    guid = b.Guid, created = new DateTimeOffset(b.Created)
                }).ToArray();
            }
            if (Has(query, "messages"))
            {
                fields["messages"] = _data.Messages.Select(m => new
                {
                    from = From(m.FromGuid), sent = new DateTimeOffset(Utc(m.Sent), TimeSpan.Zero), archived = m.Archived, id = m.Id,
                    single_to = m.SingleToGuid == null ? null : From(m.SingleToGuid), all_recipients = m.AllRecipients, read = m.Read, body = m.Body
                }).ToArray();
            }
            if (Has(query, "children"))
            {
                fields["children"] = user.Children.Select(_data.Person).Where(c => c != null)
                    .Select(c => new { guid = c.Guid, name = c.Name, sort_key = c.SortKey }).ToArray();
            }
            if (Has(query, "participating_in"))
            {
                fields["participating_in"] = GroupsOf(guid).Where(g => g.IsClass)
                    .Select(g => new { guid = g.Guid, sort_key = g.SortKey, name = g.Name, personal_colour = g.Colour }).ToArray();
            }
            return new object[] { fields };
        }

        private object From(string guid)
        {
            return new { guid, name = _data.Person(guid)?.Name };
        }

        /// <summary>
        /// The groups of a person and of the person's children, or the group itself.
        /// </summary>
        private List<SchoolClass> GroupsOf(string guid)
        {
            var guids = new List<string> { guid };
            guids.AddRange(_data.Person(guid)?.Children ?? new List<string>());
            return _data.Classes.Where(g => g.Guid == guid || g.Members.Any(guids.Contains)).ToList();
        }

        /// <summary>
        /// The lessons of the person's groups that overlap the range (UTC instants), in local clock time.
        /// </summary>
        private object[] Events(string forGuid, string start, string end)
        {
            var from = Instant(start)?.ToLocalTime();
            var to = Instant(end)?.ToLocalTime();
            var groups = GroupsOf(forGuid ?? "").Select(g => g.Guid).ToList();
            return _data.Lessons
                .Where(l => groups.Contains(l.ClassGuid) && (from == null || l.End > from) && (to == null || l.Start < to))
                .OrderBy(l => l.Start)
                .Select(l => new
                {
                    end = Clock(l.End), location = l.Location, start = Clock(l.Start), subject = l.Subject, description = l.Description, guid = l.Guid,
                    attendees = new object[]
                    {
                        new { role = "Required", principal = new { guid = l.ClassGuid, name = _data.Classes.FirstOrDefault(c => c.Guid == l.ClassGuid)?.Name } },
                        new { role = "Chairperson", principal = From(l.TeacherGuid) }
                    }
                }).ToArray();
        }

        private SchoolReply MessagesMutation(string query)
        {
            var ids = Regex.Match(query, "ids\\s*:\\s*\\[([^\\]]*)\\]").Groups[1].Value
                .Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            var read = Regex.Match(query, "new_read\\s*:\\s*(true|false)");
            var archive = Regex.Match(query, "new_archive\\s*:\\s*(true|false)");
            var changed = _data.Messages.Where(m => ids.Contains(m.Id.ToString())).ToList();
            foreach (var message in changed)
            {
                if (read.Success)
                {
                    message.Read = read.Groups[1].Value == "true";
                }
                if (archive.Success)
                {
                    message.Archived = archive.Groups[1].Value == "true";
                }
            }
            return Json(new { data = new { result = changed.Select(m => new { id = m.Id, read = m.Read, archived = m.Archived }).ToArray() } });
        }

        // ---- pictures and files ----

        private SchoolReply ProfilePicture(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            return Bytes(_data.Person(Query(ctx, "guid"))?.Picture ?? Png.Solid(96, 96, 0xC8, 0xC8, 0xC8), "image/png");
        }

        private SchoolReply TaskAttachment(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var file = TaskOf(token, match.Groups[1].Value)?.Files.FirstOrDefault(f => f.ResourceId.ToString() == match.Groups[2].Value);
            return file == null ? Status(404) : Bytes(file.Content, file.FileType);
        }

        private SchoolReply SentFile(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var file = TasksOf(token).SelectMany(t => t.Events)
                .Where(e => e.Guid == match.Groups[1].Value && e.File != null && e.File.ResourceId.ToString() == match.Groups[2].Value)
                .Select(e => e.File).FirstOrDefault();
            return file == null ? Status(404) : Bytes(file.Content, file.FileType);
        }

        /// <summary>
        /// Form field data = {"recipient":{"type":"user","guid":G},"eventVersionId":N}: marks G's
        /// events up to version N as read (a parent's guid covers the children's).
        /// </summary>
        private SchoolReply MarkAsRead(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var task = TaskOf(token, match.Groups[1].Value);
            if (task == null)
            {
                return Status(404);
            }
            using var doc = JsonDocument.Parse(ctx.Request.Form["data"].ToString());
            var guid = Field(Field(doc.RootElement, "recipient"), "guid")?.GetString();
            var version = Field(doc.RootElement, "eventVersionId")?.GetInt64() ?? 0;
            var students = StudentsOf(guid ?? "");
            var read = task.Events.Where(e => e.VersionId <= version && (e.StudentGuid == guid || students.Contains(e.StudentGuid))).ToList();
            read.ForEach(e => e.Read = true);
            return Json(new { read = read.Count });
        }

        // ---- tasks ----

        /// <summary>
        /// The students a user sees: a parent's children, or the user.
        /// </summary>
        private List<string> StudentsOf(string guid)
        {
            var person = _data.Person(guid);
            return person != null && person.Children.Count > 0 ? person.Children : new List<string> { guid };
        }

        private IEnumerable<SchoolTask> TasksOf(IssuedToken token)
        {
            var students = StudentsOf(token.UserGuid);
            return _data.Tasks.Where(t => t.Recipients.Any(students.Contains));
        }

        private SchoolTask TaskOf(IssuedToken token, string id)
        {
            return TasksOf(token).FirstOrDefault(t => t.Id == id);
        }

        private static bool ChangedAfter(SchoolTask task, DateTime? utc)
        {
            return utc == null || DateTime.SpecifyKind(task.LastModified, DateTimeKind.Local).ToUniversalTime() > utc.Value;
        }

        /// <summary>
        /// Body {"watermark": instant}: the ids (numbers) of the tasks changed after it.
        /// </summary>
        private SchoolReply TaskIdsByWatermark(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            using var doc = JsonDocument.Parse(body);
            var after = Instant(Field(doc.RootElement, "watermark"));
            var ids = TasksOf(token).Where(t => ChangedAfter(t, after))
                .Select(t => int.TryParse(t.Id, out var id) ? id : (int?)null).Where(id => id != null).ToArray();
            return Json(ids);
        }

        /// <summary>
        /// Body {"Ids": [101, 102]}: those tasks.
        /// </summary>
        private SchoolReply TasksByIds(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            using var doc = JsonDocument.Parse(body);
            var ids = Items(Field(doc.RootElement, "ids")).Select(IdText).ToList();
            return TasksJson(ctx, token, ids);
        }

        /// <summary>
        /// Body [{"ModifiedAfter": instant or null, "Source": name or null}, ...]: per entry, the
        /// tasks of that source (any, when null) changed after it, as {id, lastModified, taskSource}.
        /// </summary>
        private SchoolReply TaskIdsBySource(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            using var doc = JsonDocument.Parse(body);
            var entries = doc.RootElement.ValueKind == JsonValueKind.Array ? doc.RootElement.EnumerateArray().ToList() : new List<JsonElement> { doc.RootElement };
            var tasks = entries.SelectMany(entry =>
            {
                var source = Field(entry, "source");
                var after = Instant(Field(entry, "modifiedAfter"));
                return TasksOf(token).Where(t => (source == null || source.Value.ValueKind == JsonValueKind.Null || t.Source == source.Value.GetString()) && ChangedAfter(t, after));
            }).Distinct();
            return Json(tasks.Select(t => new { id = t.Id, lastModified = Clock(t.LastModified), taskSource = t.Source }).ToArray());
        }

        /// <summary>
        /// Body {"Ids": [{"Id": "101", "LastModified": ..., "TaskSource": "FF"}, ...]}: those tasks.
        /// </summary>
        private SchoolReply TasksByAllIds(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            using var doc = JsonDocument.Parse(body);
            var ids = Items(Field(doc.RootElement, "ids")).Select(e => IdText(Field(e, "id") ?? e)).ToList();
            return TasksJson(ctx, token, ids);
        }

        private SchoolReply TasksJson(HttpContext ctx, IssuedToken token, List<string> ids)
        {
            var students = StudentsOf(token.UserGuid);
            return Json(ids.Select(id => TaskOf(token, id)).Where(t => t != null).Select(t => TaskJson(ctx, t, students)).ToArray());
        }

        private object TaskJson(HttpContext ctx, SchoolTask task, List<string> students)
        {
            var recipients = task.Recipients.Where(students.Contains).ToList();
            return new
            {
                id = task.Id,
                source = task.Source,
                title = task.Title,
                setDate = Utc(task.SetDate),
                dueDate = task.DueDate.HasValue ? Clock(task.DueDate.Value) : (DateTime?)null,
                setter = Principal(task.SetterGuid),
                archived = task.Archived,
                draft = task.Draft,
                deleted = task.Deleted,
                hiddenFromParentPortal = task.HiddenFromParentPortal,
                totalMarkOutOf = task.TotalMarkOutOf,
                rubricId = task.RubricId,
                descriptionDetails = new
                {
                    descriptionPageId = task.DescriptionPageId ?? 0,
                    htmlContent = task.Description,
                    containsQuestions = task.DescriptionPageId.HasValue,
                    isSimpleDescription = !task.DescriptionPageId.HasValue
                },
                descriptionPageUrl = task.DescriptionPageId.HasValue ? "https://" + ctx.Request.Host.Value + "/page.aspx?id=" + task.DescriptionPageId : null,
                coowners = task.CoOwners.Select(Principal).ToArray(),
                fileAttachments = task.Files.Select(f => new { resourceId = f.ResourceId, fileName = f.FileName, fileType = f.FileType, etag = f.Etag, dateCreated = Clock(f.Created) }).ToArray(),
                pageAttachments = task.Pages.Select(id => _data.Pages.FirstOrDefault(p => p.Id == id)).Where(p => p != null)
                    .Select(p => new { pageId = p.Id, titleLong = p.Title, titleShort = p.Title }).ToArray(),
                addressees = task.Classes.Select(g => new { isGroup = true, principal = Principal(g) }).ToArray(),
                recipientsResponses = recipients.Select(s => new
                {
                    principal = Principal(s),
                    responses = task.Events.Where(e => e.StudentGuid == s).OrderBy(e => e.VersionId).Select(e => EventJson(task, e)).ToArray()
                }).ToArray(),
                recipientStatuses = recipients.Select(s => StatusJson(task, s)).ToArray()
            };
        }

        private object Principal(string guid)
        {
            var person = _data.Person(guid);
            var group = _data.Classes.FirstOrDefault(c => c.Guid == guid);
            return new { sortKey = person?.SortKey ?? group?.SortKey ?? "", guid, name = person?.Name ?? group?.Name, deleted = false };
        }

        private object EventJson(SchoolTask task, TaskEvent e)
        {
            return new
            {
                eventType = e.Type,
                eventGuid = e.Guid,
                versionId = e.VersionId,
                authorGuid = e.AuthorGuid,
                authorName = _data.Person(e.AuthorGuid)?.Name,
                sentTimeStamp = Clock(e.Created),
                createdTimestamp = Clock(e.Created),
                released = e.Released,
                releasedTimestamp = e.Released ? Clock(e.Created) : (DateTime?)null,
                latestRead = e.Read,
                edited = false,
                deleted = false,
                message = e.Message,
                mark = e.Mark,
                outOf = e.OutOf,
                grade = e.Grade,
                file = e.File == null ? null : new { resourceId = e.File.ResourceId, fileName = e.File.FileName, fileType = e.File.FileType, etag = e.File.Etag, dateCreated = new DateTimeOffset(e.File.Created) },
                taskAssessmentDetails = new { assessmentMarkMax = task.TotalMarkOutOf, assessmentDetailsId = task.RubricId ?? 0, assessmentType = 0 }
            };
        }

        /// <summary>
        /// A student's flags, replayed from the student's events.
        /// </summary>
        private object StatusJson(SchoolTask task, string student)
        {
            bool done = false, marked = false, excused = false, feedback = false, resubmit = false;
            foreach (var e in task.Events.Where(e => e.StudentGuid == student).OrderBy(e => e.Created))
            {
                switch (e.Type)
                {
                    case "mark-as-done":
                    case "confirm-task-is-complete":
                        done = true;
                        resubmit = false;
                        break;
                    case "mark-as-undone":
                    case "revert-task-to-to-do":
                        done = false;
                        break;
                    case "add-file":
                        resubmit = false;
                        break;
                    case "mark-and-grade":
                        marked = done = true;
                        resubmit = false;
                        feedback |= e.Message != null;
                        break;
                    case "comment":
                        feedback = true;
                        break;
                    case "request-resubmission":
                        resubmit = true;
                        marked = done = false;
                        break;
                    case "confirm-student-is-excused":
                        excused = true;
                        break;
                    case "confirm-student-is-unexcused":
                        excused = false;
                        break;
                }
            }
            return new { principal = Principal(student), isDone = done, isMarked = marked, isExcused = excused, hasFeedback = feedback, isResubmissionRequired = resubmit };
        }

        private SchoolReply TaskRubric(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var task = TaskOf(token, match.Groups[1].Value);
            var rubric = _data.Rubrics.FirstOrDefault(r => task != null && r.Id == task.RubricId);
            if (rubric == null)
            {
                return Status(404);
            }
            return Json(new
            {
                readOnly = true,
                id = rubric.Id,
                title = rubric.Title,
                assessmentType = rubric.AssessmentType,
                createdBy = rubric.CreatedBy,
                createdDate = Clock(rubric.Created),
                rubricCriteria = rubric.Criteria.Select(c => new { id = c.Id, title = c.Title, markMax = c.MarkMax, criteriaLevels = c.Descriptors.Select(d => new { descriptor = d }).ToArray() }).ToArray(),
                rubricLevels = rubric.Levels.Select(l => new { id = l.Id, title = l.Title }).ToArray()
            });
        }

        /// <summary>
        /// The student's mark-and-grade events that marked the rubric (each with its criteria).
        /// </summary>
        private SchoolReply MarkAndGradeEvents(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var task = TaskOf(token, match.Groups[1].Value);
            if (task == null)
            {
                return Status(404);
            }
            var rubric = _data.Rubrics.FirstOrDefault(r => r.Id == task.RubricId);
            return Json(task.Events
                .Where(e => e.StudentGuid == match.Groups[2].Value && e.Type == "mark-and-grade" && e.Criteria.Count > 0)
                .OrderBy(e => e.VersionId)
                .Select(e => new
                {
                    sent = Clock(e.Created),
                    eventVersionId = e.VersionId,
                    eventGuid = e.Guid,
                    type = e.Type,
                    author = e.AuthorGuid,
                    feedback = e.Message,
                    grade = e.Grade,
                    mark = e.Mark,
                    criteriaAssessment = e.Criteria.Select(c => new { id = c.CriterionId, mark = c.Mark, grade = c.Grade, feedback = c.Feedback, levelId = c.LevelId }).ToArray(),
                    taskAssessmentDetails = new { id = task.RubricId ?? 0, assessmentType = new { id = 1, name = rubric?.AssessmentType ?? "rubric" }, markMax = task.TotalMarkOutOf, rubricId = task.RubricId ?? 0 }
                }).ToArray());
        }

        // ---- SchoolPost ----

        /// <summary>
        /// One page (limit, offset) of the SchoolPost messages, newest first.
        /// </summary>
        private SchoolReply SchoolPostMessages(HttpContext ctx, string body, Match match, IssuedToken token)
        {
            var limit = int.TryParse(Query(ctx, "limit"), out var l) ? l : 100;
            var offset = int.TryParse(Query(ctx, "offset"), out var o) ? o : 0;
            var withText = Query(ctx, "include").Contains("messages.textIntro");
            var all = _data.SchoolPostMessages.OrderByDescending(m => m.PublishDate).ToList();
            return Json(new
            {
                messageStatistics = new
                {
                    startDate = Clock(all.Count == 0 ? DateTime.Today : all.Min(m => m.PublishDate).Date),
                    endDate = Clock(all.Count == 0 ? DateTime.Today : all.Max(m => m.PublishDate).Date),
                    unreadCount = all.Count(m => m.ViewedAt == null),
                    readCount = all.Count(m => m.ViewedAt != null)
                },
                messages = all.Skip(offset).Take(limit).Select(m =>
                {
                    var name = _data.Person(m.FromGuid)?.Name ?? "";
                    var space = name.LastIndexOf(' ');
                    return new
                    {
                        pubId = m.PubId,
                        publishDate = Utc(m.PublishDate),
                        from = new { caltaliaGuid = m.FromGuid, firstName = space < 0 ? "" : name.Substring(0, space), lastName = name.Substring(space + 1) },
                        title = m.Title,
                        textIntro = withText ? m.TextIntro : null,
                        htmlIntro = "<p>" + WebUtility.HtmlEncode(m.TextIntro) + "</p>",
                        documentsCount = m.DocumentsCount,
                        isImportant = m.IsImportant,
                        isSecure = false,
                        isPublic = false,
                        url = _data.SchoolPostMailbox + "/" + m.PubId,
                        viewLog = new { logged = m.ViewedAt != null, logDate = m.ViewedAt.HasValue ? Utc(m.ViewedAt.Value) : (DateTime?)null },
                        responseLog = new { logged = false, logDate = (DateTime?)null },
                        responseType = m.ResponseType
                    };
                }).ToArray(),
                mailboxUrl = _data.SchoolPostMailbox,
                createUrl = _data.SchoolPostMailbox + "/create"
            });
        }

        // ---- helpers ----

        private static string Query(HttpContext ctx, string name)
        {
            return ctx.Request.Query[name].ToString();
        }

        private static JsonElement? Field(JsonElement? element, string name)
        {
            if (element == null || element.Value.ValueKind != JsonValueKind.Object)
            {
                return null;
            }
            foreach (var property in element.Value.EnumerateObject())
            {
                if (property.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return property.Value;
                }
            }
            return null;
        }

        private static IEnumerable<JsonElement> Items(JsonElement? element)
        {
            return element != null && element.Value.ValueKind == JsonValueKind.Array ? element.Value.EnumerateArray().ToList() : new List<JsonElement>();
        }

        private static string IdText(JsonElement element)
        {
            return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
        }

        /// <summary>
        /// An instant sent as an ISO text ("...Z" from NodaTime or the GraphQL texts), as UTC; else null.
        /// </summary>
        private static DateTime? Instant(JsonElement? element)
        {
            return element != null && element.Value.ValueKind == JsonValueKind.String ? Instant(element.Value.GetString()) : null;
        }

        private static DateTime? Instant(string text)
        {
            return DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var instant) ? instant.UtcDateTime : null;
        }

        /// <summary>
        /// A time sent as a clock time, with no offset.
        /// </summary>
        private static DateTime Clock(DateTime time)
        {
            return DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// A local clock time sent as the UTC clock time, with no offset (set dates; the message
        /// times, which the app reads as UTC).
        /// </summary>
        private static DateTime Utc(DateTime local)
        {
            return Clock(DateTime.SpecifyKind(local, DateTimeKind.Local).ToUniversalTime());
        }

        private static string NewSecret(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        }

        private static string E(string text)
        {
            return WebUtility.HtmlEncode(text);
        }

        private static SchoolReply Status(int status)
        {
            return new SchoolReply { Status = status };
        }

        private static SchoolReply NotFound()
        {
            var reply = Html("Not found", "<p>There is no such page.</p>");
            reply.Status = 404;
            return reply;
        }

        private static SchoolReply Redirect(string location)
        {
            return new SchoolReply { Status = 302, Location = location };
        }

        private static SchoolReply Json(object value)
        {
            return new SchoolReply { ContentType = "application/json; charset=utf-8", Body = JsonSerializer.SerializeToUtf8Bytes(value) };
        }

        private static SchoolReply Xml(XElement root)
        {
            return new SchoolReply { ContentType = "text/xml; charset=utf-8", Body = Encoding.UTF8.GetBytes(root.ToString(SaveOptions.DisableFormatting)) };
        }

        private static SchoolReply Text(string text)
        {
            return new SchoolReply { ContentType = "text/plain; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };
        }

        private static SchoolReply Bytes(byte[] content, string type)
        {
            return new SchoolReply { ContentType = type, Body = content };
        }

        private static SchoolReply Html(string title, string body)
        {
            var html = "<!DOCTYPE html><html><head><title>" + E(title) + "</title></head><body><h1>" + E(title) + "</h1>" + body + "</body></html>";
            return new SchoolReply { ContentType = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes(html) };
        }
    }
}
