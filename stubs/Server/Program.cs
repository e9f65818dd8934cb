// Stand-in for the company's PriviNix server: minimal API over data.json, token auth, writes kept in memory.
using System.Collections.Concurrent;
using System.Text.Json;

namespace PriviNix.Server;

public static class ServerHost
{
    public static List<string> Requests = new();
    static readonly JsonSerializerOptions Json = Configure(new JsonSerializerOptions(JsonSerializerDefaults.Web));
    static JsonSerializerOptions Configure(JsonSerializerOptions o) { o.PropertyNamingPolicy = null; o.IncludeFields = true; return o; }

    public static void Main(string[] args)
    {
        var i = Array.IndexOf(args, "--urls");
        var app = Start(i >= 0 ? args[i + 1] : "http://127.0.0.1:5055", Path.Combine(AppContext.BaseDirectory, "data.json"), moveDatesToToday: true);
        Console.WriteLine("PriviNix server listening on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }

    public static WebApplication Start(string url, string dataPath, bool moveDatesToToday = false)
    {
        var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(dataPath), Json);
        foreach (var c in db.Companies) c.Link(moveDatesToToday ? DateTime.Today - db.Today.Date : TimeSpan.Zero);
        var files = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataPath)), Path.GetFileNameWithoutExtension(dataPath) + "-files");
        if (Directory.Exists(files)) Directory.Delete(files, true);
        var tokens = new ConcurrentDictionary<string, (Company C, User U)>();
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(ServerHost).Assembly.GetName().Name, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.Services.ConfigureHttpJsonOptions(o => Configure(o.SerializerOptions));
        var app = builder.Build();
        app.Urls.Add(url);
        app.Use(async (x, next) =>
        {
            lock (Requests) Requests.Add($"{x.Request.Method} {x.Request.Path}");
            if (x.Request.Path.Value is not ("/api/version" or "/api/login" or "/api/resetpassword"))
            {
                if (!tokens.TryGetValue(x.Request.Headers.Authorization.ToString(), out var s)) { await Msg(401, "Unauthorized").ExecuteAsync(x); return; }
                x.Items["s"] = s;
            }
            await next();
        });
        static (Company C, User U) Session(HttpContext x) => ((Company, User))x.Items["s"];
        static Company CompanyOf(HttpContext x) => Session(x).C;

        app.MapGet("/api/version", () => JsonAnswer(new { Version = db.LatestVersion }));
        app.MapPost("/api/login", async (HttpContext x) =>
        {
            var r = await Read<User>(x);
            foreach (var c in db.Companies)
                foreach (var u in c.Users.Where(u => Same(u.Email, r.Email) && u.Password == r.Password))
                {
                    var token = Guid.NewGuid().ToString("N");
                    tokens[token] = (c, u);
                    return JsonAnswer(new { AccessToken = token, User = UserOut(u), PMCName = c.Name });
                }
            return Msg(401, "Invalid email or password.");
        });
        app.MapPost("/api/resetpassword", async (HttpContext x) =>
        {
            var email = (await Read<User>(x)).Email?.Trim();
            return db.Companies.SelectMany(c => c.Users).Any(u => Same(u.Email, email))
                ? Msg(200, $"A password reset link was sent to {email}.") : Msg(404, "No account uses that e-mail address.");
        });
        app.MapGet("/api/dashboard", (HttpContext x) =>
        {
            var c = CompanyOf(x); var today = DateTime.Today; var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            var received = c.Payments.Where(p => p.Status == "Received").ToList();
            var open = c.Tickets.Where(t => t.Status == "Open").ToList();
            return JsonAnswer(new
            {
                TotalPaymentsThisWeek = received.Where(p => p.Date >= monday && p.Date < monday.AddDays(7)).Sum(p => p.Amount),
                TotalPaymentsThisMonth = received.Where(p => p.Date.Year == today.Year && p.Date.Month == today.Month).Sum(p => p.Amount),
                NumberOfOpenTickets = open.Count,
                NumberOfTicketsWithNoReplay = open.Count(t => t.NumberOfReplies == 0),
            });
        });
        foreach (var (path, list) in new (string, Func<Company, object>)[] { ("buildings", c => c.Buildings), ("tenants", c => c.Tenants), ("bankaccounts", c => c.BankAccounts),
            ("payments", c => c.Payments.OrderByDescending(p => p.Date)), ("transactions", c => c.Transactions.OrderByDescending(t => t.TransactionDate)),
            ("categories", c => c.Categories), ("tags", c => c.Tags), ("users", c => c.Users.Select(UserOut)), ("amenities", c => c.Amenities),
            ("tickets", c => c.Tickets.Select(c.Out)), ("bookings", c => c.Bookings.OrderBy(b => b.Date).ThenBy(b => b.TimeFrom).Select(c.Out)) })
            app.MapGet("/api/" + path, (HttpContext x) => JsonAnswer(list(CompanyOf(x))));
        app.MapGet("/api/notifications", (HttpContext x) => JsonAnswer(Session(x).C.Notifications.Where(n => n.UserID == Session(x).U.UserID).OrderByDescending(n => n.Date)));

        app.MapPut("/api/tickets/{id:int}", async (int id, HttpContext x) =>
        {
            var c = CompanyOf(x); var t = await Read<Ticket>(x); t.TicketId = id;
            lock (c) c.Tickets[c.Tickets.FindIndex(o => o.TicketId == id)] = t;
            return JsonAnswer(c.Out(t));
        });
        app.MapPost("/api/tickets", async (HttpContext x) =>
        {
            var c = CompanyOf(x); var t = await Read<Ticket>(x);
            if (t.BuildingId is null or 0 || string.IsNullOrWhiteSpace(t.Description)) return Msg(400, "Choose a building and describe the problem.");
            lock (c)
            {
                t.TicketId = c.Tickets.Max(o => o.TicketId) + 1;
                t.TicketNumber = c.Tickets.Max(o => o.TicketNumber) + 1;
                t.Status = "Open"; t.NumberOfReplies = 0; var now = DateTime.Now; t.TicketCreateTime = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
                var d = t.Description.Trim();
                if (string.IsNullOrWhiteSpace(t.TicketSubject)) t.TicketSubject = d.Length > 40 ? d[..40] : d;
                c.Tickets.Add(t);
            }
            return JsonAnswer(c.Out(t));
        });
        app.MapPost("/api/tickets/{id:int}/files", async (int id, HttpContext x) =>
        {
            var c = CompanyOf(x); var t = c.Tickets.First(t => t.TicketId == id); var f = await Read<TicketFile>(x);
            Directory.CreateDirectory(Path.Combine(files, $"{id}"));
            await File.WriteAllBytesAsync(Path.Combine(files, $"{id}", Path.GetFileName(f.FileName)), f.Content);
            lock (c) t.Attachments.Add(Path.GetFileName(f.FileName));
            return JsonAnswer(c.Out(t));
        });
        app.MapPost("/api/bookings", async (HttpContext x) =>
        {
            var c = CompanyOf(x); var b = await Read<Booking>(x);
            var a = c.Amenities.First(a => a.Id == b.AmenityId);
            var (from, to) = (TimeSpan.Parse(b.TimeFrom), TimeSpan.Parse(b.TimeTo));
            lock (c)
            {
                if (c.Bookings.Any(o => o.AmenityId == a.Id && o.Date == b.Date.Date && o.Status != "Declined" && TimeSpan.Parse(o.TimeFrom) < to && from < TimeSpan.Parse(o.TimeTo)))
                    return Msg(409, $"{a.Name} is already booked at that time.");
                b.Id = c.Bookings.Max(o => o.Id) + 1;
                b.BuildingId = a.BuildingId; b.Date = b.Date.Date; b.TimeFrom = $"{from:hh\\:mm}"; b.TimeTo = $"{to:hh\\:mm}";
                b.Status = "Pending"; b.BookingFee = a.BookingFee; b.SecurityDepositFee = a.SecurityDepositFee; b.IsPaid = false; b.Note = null; b.Comments ??= new();
                c.Bookings.Add(b);
            }
            return JsonAnswer(c.Out(b));
        });
        foreach (var (action, status) in new[] { ("approve", "Approved"), ("decline", "Declined") })
            app.MapPost($"/api/bookings/{{id:int}}/{action}", async (int id, HttpContext x) =>
            {
                var c = CompanyOf(x); var b = c.Bookings.First(b => b.Id == id);
                b.Note = (await Read<Booking>(x)).Note; b.Status = status;
                return JsonAnswer(c.Out(b));
            });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    static bool Same(string a, string b) => string.Equals(a, b?.Trim(), StringComparison.OrdinalIgnoreCase);
    static IResult JsonAnswer(object o, int status = 200) => Results.Json(o, Json, statusCode: status);
    static IResult Msg(int status, string message) => JsonAnswer(new { Message = message }, status);
    static ValueTask<T> Read<T>(HttpContext x) => x.Request.ReadFromJsonAsync<T>(Json);
    static object UserOut(User u) => new { u.UserID, UserFirstName = u.FirstName, UserLastName = u.LastName, UserEmailAddress = u.Email, u.Permissions };

    class Db { public DateTime Today; public string LatestVersion; public List<Company> Companies; }
    class User { public int UserID, Permissions; public string Email, Password, FirstName, LastName; }
    class Unit { public int UnitId, BuildingId; public string UnitName, ShortAddress; }
    class Building { public int BuildingId; public string BuildingName, BuildingShortAddress; public List<Unit> Units; }
    class Tenant { public int TenantID; public string TenantFirstName, TenantLastName, TenantEmailAddress, TenantHomePhone, TenantCellPhone; public bool IsActive; public List<int> UnitIds; public List<Unit> TenantUnits; }
    class Payment { public int PaymentId, TenantID, UnitId; public int? BuildingId; public decimal Amount; public DateTime Date; public string Status, TenantName, Address; }
    class BankAccount { public int BankAccountID; public string BankAccountName, BankAccountNumber; }
    class Transaction { public int BankTransactionNumber, BankAccountID; public DateTime TransactionDate; public decimal Amount; public string ShortDescription, BankAccountName; }
    class Category { public int CategoryID; public string CategoryName; }
    class Tag { public int TagID; public string TagName; }
    class Notification { public int Id, UserID; public string Title, Body; public DateTime Date; }
    class Amenity { public int Id, BuildingId; public string Name, LinkUrl; public decimal BookingFee, SecurityDepositFee; }
    class Ticket
    {
        public int TicketId, TicketNumber, NumberOfReplies; public string TicketSubject, Description, WorkOrderName, Status, Priority, TenantName, Address;
        public int? BuildingId, UnitId, TenantID, CategoryID; public List<int> TagIds = new(), AssignedUserIds = new();
        public DateTime? DueDate; public DateTime TicketCreateTime; public List<string> Attachments = new();
    }
    class TicketFile { public string FileName; public byte[] Content; }
    class Booking
    {
        public int Id, AmenityId, BuildingId, TenantID; public DateTime Date; public string TimeFrom, TimeTo, Status, GuestList, Note, AmenityName, LinkUrl, TenantName;
        public decimal BookingFee, SecurityDepositFee; public bool IsPaid; public List<string> Comments = new();
    }
    class Company
    {
        public string Name; public List<User> Users; public List<Building> Buildings; public List<Tenant> Tenants;
        public List<Payment> Payments; public List<BankAccount> BankAccounts; public List<Transaction> Transactions;
        public List<Category> Categories; public List<Tag> Tags; public List<Ticket> Tickets;
        public List<Notification> Notifications; public List<Amenity> Amenities; public List<Booking> Bookings;

        Unit FindUnit(int? id) => Buildings.SelectMany(b => b.Units).FirstOrDefault(u => u.UnitId == id);
        string TenantName(int? id) => Tenants.Where(t => t.TenantID == id).Select(t => $"{t.TenantFirstName} {t.TenantLastName}").FirstOrDefault() ?? "";

        public void Link(TimeSpan move)
        {
            foreach (var t in Tickets) { t.TicketCreateTime += move; t.DueDate += move; }
            foreach (var n in Notifications) n.Date += move;
            foreach (var b in Bookings) b.Date += move;
            foreach (var b in Buildings)
                foreach (var u in b.Units) { u.BuildingId = b.BuildingId; u.ShortAddress = $"{b.BuildingShortAddress}, Unit {u.UnitName}"; }
            foreach (var t in Tenants) t.TenantUnits = t.UnitIds.Select(i => FindUnit(i)).Where(u => u != null).ToList();
            foreach (var p in Payments) { var u = FindUnit(p.UnitId); p.Date += move; p.TenantName = TenantName(p.TenantID); p.BuildingId = u?.BuildingId; p.Address = u?.ShortAddress ?? ""; }
            foreach (var t in Transactions) { t.TransactionDate += move; t.BankAccountName = BankAccounts.FirstOrDefault(a => a.BankAccountID == t.BankAccountID)?.BankAccountName; }
        }
        public Ticket Out(Ticket t)
        {
            t.TenantName = TenantName(t.TenantID);
            t.Address = FindUnit(t.UnitId)?.ShortAddress ?? Buildings.FirstOrDefault(b => b.BuildingId == t.BuildingId)?.BuildingShortAddress ?? "";
            return t;
        }
        public Booking Out(Booking b)
        {
            var a = Amenities.FirstOrDefault(a => a.Id == b.AmenityId);
            b.AmenityName = a?.Name; b.LinkUrl = a?.LinkUrl; b.TenantName = TenantName(b.TenantID);
            return b;
        }
    }
}
