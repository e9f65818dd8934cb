// Stand-in for the company's PriviNix server: minimal API over data.json, token auth, writes kept in memory.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PriviNix.Server;

public static class ServerHost
{
    public static List<string> Requests = new();
    static readonly JsonSerializerOptions Json = Cfg(new JsonSerializerOptions(JsonSerializerDefaults.Web));
    static JsonSerializerOptions Cfg(JsonSerializerOptions o) { o.PropertyNamingPolicy = null; o.IncludeFields = true; return o; }
    static readonly string[] Public = { "/api/version", "/api/login", "/api/resetpassword" };
    record Session(Company C, User U);
    record UnitDto(int UnitId, int BuildingId, string UnitName, string ShortAddress);

    public static void Main(string[] args)
    {
        string Arg(string name, string fallback) { var i = Array.IndexOf(args, name); return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback; }
        var app = Start(Arg("--urls", "http://127.0.0.1:5055"), Arg("--data", Path.Combine(AppContext.BaseDirectory, "data.json")));
        Console.WriteLine("PriviNix server listening on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }

    public static WebApplication Start(string url, string dataPath)
    {
        var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(dataPath), Json);
        var tokens = new ConcurrentDictionary<string, Session>();
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(ServerHost).Assembly.GetName().Name, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.Services.ConfigureHttpJsonOptions(o => Cfg(o.SerializerOptions));
        var app = builder.Build();
        app.Urls.Add(url);
        app.Use(async (x, next) =>
        {
            lock (Requests) Requests.Add($"{x.Request.Method} {x.Request.Path}");
            if (!Public.Contains(x.Request.Path.Value?.TrimEnd('/').ToLowerInvariant()))
            {
                var token = x.Request.Headers.Authorization.ToString().Trim();
                if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) token = token[7..].Trim();
                if (!tokens.TryGetValue(token, out var s)) { await Msg(401, "Unauthorized").ExecuteAsync(x); return; }
                x.Items["s"] = s;
            }
            await next();
        });
        static Company C(HttpContext x) => ((Session)x.Items["s"]).C;

        app.MapGet("/api/version", () => J(new { Version = db.LatestVersion }));
        app.MapPost("/api/login", async (HttpContext x) =>
        {
            var r = await Read<Credentials>(x);
            foreach (var c in db.Companies)
                foreach (var u in c.Users)
                    if (r != null && string.Equals(u.Email, r.Email?.Trim(), StringComparison.OrdinalIgnoreCase) && u.Password == r.Password)
                    {
                        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                        tokens[token] = new Session(c, u);
                        return J(new { AccessToken = token, User = UserOut(u), PMCName = c.Name });
                    }
            return Msg(401, "Invalid email or password.");
        });
        app.MapPost("/api/resetpassword", async (HttpContext x) =>
        {
            var email = (await Read<Credentials>(x))?.Email?.Trim();
            return db.Companies.SelectMany(c => c.Users).Any(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase))
                ? Msg(200, $"A password reset link was sent to {email}.") : Msg(404, "No account uses that e-mail address.");
        });
        app.MapGet("/api/dashboard", (HttpContext x) =>
        {
            var c = C(x); var today = DateTime.Today; var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            var received = c.Payments.Where(p => p.Status == "Received").ToList();
            return J(new
            {
                TotalPaymentsThisWeek = received.Where(p => p.Date.Date >= monday && p.Date.Date < monday.AddDays(7)).Sum(p => p.Amount),
                TotalPaymentsThisMonth = received.Where(p => p.Date.Year == today.Year && p.Date.Month == today.Month).Sum(p => p.Amount),
                NumberOfOpenTickets = c.Tickets.Count(t => t.Status == "Open"),
                NumberOfTicketsWithNoReplay = c.Tickets.Count(t => t.Status == "Open" && t.NumberOfReplies == 0),
            });
        });
        app.MapGet("/api/buildings", (HttpContext x) => J(C(x).Buildings.Select(b => new
        {
            b.BuildingId, b.BuildingName, b.BuildingShortAddress, BuildingDescription = $"{b.BuildingName} - {b.BuildingShortAddress}",
            Units = b.Units.Select(u => UnitOut(b, u)),
        })));
        app.MapGet("/api/tenants", (HttpContext x) => { var c = C(x); return J(c.Tenants.Select(t => new
        {
            t.TenantID, t.TenantFirstName, t.TenantLastName, t.TenantEmailAddress, t.TenantHomePhone, t.TenantCellPhone, t.IsActive,
            TenantUnits = t.UnitIds.Select(id => c.FindUnit(id)).Where(f => f.U != null).Select(f => UnitOut(f.B, f.U)),
        })); });
        app.MapGet("/api/payments", (HttpContext x) => { var c = C(x); return J(c.Payments.OrderByDescending(p => p.Date).Select(p =>
        {
            var (b, u) = c.FindUnit(p.UnitId);
            return new { p.PaymentId, p.TenantID, TenantName = c.TenantName(p.TenantID), b?.BuildingId, p.UnitId, Address = u == null ? "" : UnitOut(b, u).ShortAddress, p.Amount, p.Date, p.Status };
        })); });
        app.MapGet("/api/bankaccounts", (HttpContext x) => J(C(x).BankAccounts));
        app.MapGet("/api/transactions", (HttpContext x) => { var c = C(x); return J(c.Transactions.OrderByDescending(t => t.TransactionDate).Select(t => new
        {
            t.BankTransactionNumber, t.BankAccountID, c.BankAccounts.FirstOrDefault(a => a.BankAccountID == t.BankAccountID)?.BankAccountName, t.TransactionDate, t.Amount, t.ShortDescription,
        })); });
        app.MapGet("/api/tickets", (HttpContext x) => { var c = C(x); return J(c.Tickets.Select(t => TicketOut(c, t))); });
        app.MapGet("/api/categories", (HttpContext x) => J(C(x).Categories));
        app.MapGet("/api/tags", (HttpContext x) => J(C(x).Tags));
        app.MapGet("/api/users", (HttpContext x) => J(C(x).Users.Select(UserOut)));
        app.MapGet("/api/notifications", (HttpContext x) => { var s = (Session)x.Items["s"]; return J(s.C.Notifications.Where(n => n.UserID == s.U.UserID).OrderByDescending(n => n.Date).Select(n => new { n.Id, n.Title, n.Body, n.Date })); });
        app.MapGet("/api/amenities", (HttpContext x) => J(C(x).Amenities));
        app.MapGet("/api/bookings", (HttpContext x) => { var c = C(x); return J(c.Bookings.OrderBy(b => b.Date).ThenBy(b => b.TimeFrom).Select(b => BookingOut(c, b))); });

        app.MapPut("/api/tickets/{id:int}", async (int id, HttpContext x) =>
        {
            var c = C(x); var body = await Read<JsonObject>(x);
            if (body == null) return Msg(400, "The ticket is not valid.");
            lock (c)
            {
                var t = c.Tickets.FirstOrDefault(t => t.TicketId == id);
                if (t == null) return Msg(404, "No ticket has that id.");
                var node = JsonSerializer.SerializeToNode(t, Json).AsObject();
                foreach (var (key, value) in body)
                    if (key is not ("TicketId" or "TicketNumber" or "TicketCreateTime") && node.ContainsKey(key)) node[key] = value?.DeepClone();
                Ticket changed;
                try { changed = node.Deserialize<Ticket>(Json); } catch (JsonException) { return Msg(400, "The ticket is not valid."); }
                var error = c.Check(changed);
                if (error != null) return Msg(400, error);
                c.Tickets[c.Tickets.IndexOf(t)] = changed;
                return J(TicketOut(c, changed));
            }
        });
        app.MapPost("/api/tickets", async (HttpContext x) =>
        {
            var c = C(x); var t = await Read<Ticket>(x);
            if (t == null) return Msg(400, "The ticket is not valid.");
            if (t.BuildingId is null or 0) return Msg(400, "Choose a building for the ticket.");
            if (string.IsNullOrWhiteSpace(t.Description)) return Msg(400, "Describe the problem.");
            lock (c)
            {
                t.TicketId = c.Tickets.Select(o => o.TicketId).DefaultIfEmpty().Max() + 1;
                t.TicketNumber = c.Tickets.Select(o => o.TicketNumber).DefaultIfEmpty(1000).Max() + 1;
                t.Status = "Open"; t.Priority ??= "Medium"; t.NumberOfReplies = 0; var now = DateTime.Now; t.TicketCreateTime = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
                if (string.IsNullOrWhiteSpace(t.TicketSubject)) t.TicketSubject = t.Description.Trim().Length > 40 ? t.Description.Trim()[..40] : t.Description.Trim();
                var error = c.Check(t);
                if (error != null) return Msg(400, error);
                c.Tickets.Add(t);
                return J(TicketOut(c, t));
            }
        });
        app.MapPost("/api/bookings", async (HttpContext x) =>
        {
            var c = C(x); var b = await Read<Booking>(x);
            if (b == null) return Msg(400, "The booking is not valid.");
            lock (c)
            {
                var a = c.Amenities.FirstOrDefault(a => a.Id == b.AmenityId);
                if (a == null) return Msg(400, "Choose an amenity.");
                if (b.BuildingId != 0 && b.BuildingId != a.BuildingId) return Msg(400, $"{a.Name} is not in that building.");
                if (!c.Tenants.Any(t => t.TenantID == b.TenantID)) return Msg(400, "Choose a tenant.");
                if (!TimeSpan.TryParse(b.TimeFrom, out var from) || !TimeSpan.TryParse(b.TimeTo, out var to) || from >= to || to > TimeSpan.FromDays(1))
                    return Msg(400, "The booking must end after it starts, on the same day.");
                if (c.Bookings.Any(o => o.AmenityId == a.Id && o.Date.Date == b.Date.Date && o.Status != "Declined" && TimeSpan.Parse(o.TimeFrom) < to && from < TimeSpan.Parse(o.TimeTo)))
                    return Msg(409, $"{a.Name} is already booked at that time.");
                b.Id = c.Bookings.Select(o => o.Id).DefaultIfEmpty().Max() + 1;
                b.BuildingId = a.BuildingId; b.Date = b.Date.Date; b.TimeFrom = from.ToString(@"hh\:mm"); b.TimeTo = to.ToString(@"hh\:mm");
                b.Status = "Pending"; b.BookingFee = a.BookingFee; b.SecurityDepositFee = a.SecurityDepositFee; b.IsPaid = false; b.Note = null; b.Comments ??= new();
                c.Bookings.Add(b);
                return J(BookingOut(c, b));
            }
        });
        foreach (var (action, status) in new[] { ("approve", "Approved"), ("decline", "Declined") })
            app.MapPost($"/api/bookings/{{id:int}}/{action}", async (int id, HttpContext x) =>
            {
                var c = C(x); var note = (await Read<Booking>(x))?.Note;
                lock (c)
                {
                    var b = c.Bookings.FirstOrDefault(b => b.Id == id);
                    if (b == null) return Msg(404, "No booking has that id.");
                    if (b.Status != "Pending") return Msg(409, $"This booking is already {b.Status.ToLowerInvariant()}.");
                    b.Status = status; b.Note = note;
                    return J(BookingOut(c, b));
                }
            });
        app.MapFallback(() => Msg(404, "Not found."));
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    static IResult J(object o, int status = 200) => Results.Json(o, Json, statusCode: status);
    static IResult Msg(int status, string message) => J(new { Message = message }, status);
    static async Task<T> Read<T>(HttpContext x) where T : class
    {
        try { return await JsonSerializer.DeserializeAsync<T>(x.Request.Body, Json); } catch (JsonException) { return null; }
    }
    static object UserOut(User u) => new { u.UserID, UserFirstName = u.FirstName, UserLastName = u.LastName, UserEmailAddress = u.Email, u.Permissions };
    static UnitDto UnitOut(Building b, Unit u) => new(u.UnitId, b.BuildingId, u.UnitName, $"{b.BuildingShortAddress}, Unit {u.UnitName}");
    static JsonObject TicketOut(Company c, Ticket t)
    {
        var o = JsonSerializer.SerializeToNode(t, Json).AsObject();
        var (b, u) = c.FindUnit(t.UnitId);
        o["TenantName"] = t.TenantID is int tid ? c.TenantName(tid) : "";
        o["Address"] = u != null ? UnitOut(b, u).ShortAddress : c.Buildings.FirstOrDefault(b => b.BuildingId == t.BuildingId)?.BuildingShortAddress ?? "";
        return o;
    }
    static JsonObject BookingOut(Company c, Booking b)
    {
        var o = JsonSerializer.SerializeToNode(b, Json).AsObject();
        var a = c.Amenities.FirstOrDefault(a => a.Id == b.AmenityId);
        o["AmenityName"] = a?.Name; o["LinkUrl"] = a?.LinkUrl; o["TenantName"] = c.TenantName(b.TenantID);
        return o;
    }

    class Db { public string LatestVersion; public List<Company> Companies = new(); }
    class Credentials { public string Email, Password; }
    class User { public int UserID, Permissions; public string Email, Password, FirstName, LastName; }
    class Unit { public int UnitId; public string UnitName; }
    class Building { public int BuildingId; public string BuildingName, BuildingShortAddress; public List<Unit> Units = new(); }
    class Tenant { public int TenantID; public string TenantFirstName, TenantLastName, TenantEmailAddress, TenantHomePhone, TenantCellPhone; public bool IsActive; public List<int> UnitIds = new(); }
    class Payment { public int PaymentId, TenantID, UnitId; public decimal Amount; public DateTime Date; public string Status; }
    class BankAccount { public int BankAccountID; public string BankAccountName, BankAccountNumber; }
    class Transaction { public int BankTransactionNumber, BankAccountID; public DateTime TransactionDate; public decimal Amount; public string ShortDescription; }
    class Category { public int CategoryID; public string CategoryName; }
    class Tag { public int TagID; public string TagName; }
    class Notification { public int Id, UserID; public string Title, Body; public DateTime Date; }
    class Amenity { public int Id, BuildingId; public string Name, LinkUrl; public decimal BookingFee, SecurityDepositFee; }
    class Ticket
    {
        public int TicketId, TicketNumber, NumberOfReplies; public string TicketSubject, Description, WorkOrderName, Status, Priority;
        public int? BuildingId, UnitId, TenantID, CategoryID; public List<int> TagIds = new(), AssignedUserIds = new();
        public DateTime? DueDate; public DateTime TicketCreateTime; public List<string> Attachments = new();
    }
    class Booking
    {
        public int Id, AmenityId, BuildingId, TenantID; public DateTime Date; public string TimeFrom, TimeTo, Status, GuestList, Note;
        public decimal BookingFee, SecurityDepositFee; public bool IsPaid; public List<string> Comments = new();
    }
    class Company
    {
        public string Name; public List<User> Users = new(); public List<Building> Buildings = new(); public List<Tenant> Tenants = new();
        public List<Payment> Payments = new(); public List<BankAccount> BankAccounts = new(); public List<Transaction> Transactions = new();
        public List<Category> Categories = new(); public List<Tag> Tags = new(); public List<Ticket> Tickets = new();
        public List<Notification> Notifications = new(); public List<Amenity> Amenities = new(); public List<Booking> Bookings = new();

        public (Building B, Unit U) FindUnit(int? id) =>
            Buildings.SelectMany(b => b.Units.Select(u => (b, u))).FirstOrDefault(f => f.u.UnitId == id);
        public string TenantName(int id) => Tenants.Where(t => t.TenantID == id).Select(t => $"{t.TenantFirstName} {t.TenantLastName}").FirstOrDefault() ?? "";
        public string Check(Ticket t)
        {
            if (t.UnitId == 0) t.UnitId = null;
            if (t.TenantID == 0) t.TenantID = null;
            if (t.CategoryID == 0) t.CategoryID = null;
            t.TagIds ??= new(); t.AssignedUserIds ??= new(); t.Attachments ??= new();
            var b = Buildings.FirstOrDefault(b => b.BuildingId == t.BuildingId);
            if (b == null) return "Choose a building for the ticket.";
            if (string.IsNullOrWhiteSpace(t.Description)) return "Describe the problem.";
            if (t.UnitId != null && !b.Units.Any(u => u.UnitId == t.UnitId)) return $"That unit is not in {b.BuildingName}.";
            if (t.TenantID != null && !Tenants.Any(x => x.TenantID == t.TenantID)) return "No tenant has that id.";
            if (t.Status is not ("Open" or "Closed")) return "Status must be Open or Closed.";
            if (t.Priority is not ("Low" or "Medium" or "High")) return "Priority must be Low, Medium or High.";
            if (t.CategoryID != null && !Categories.Any(x => x.CategoryID == t.CategoryID)) return "No category has that id.";
            if (t.TagIds.Any(id => !Tags.Any(x => x.TagID == id))) return "No tag has that id.";
            if (t.AssignedUserIds.Any(id => !Users.Any(x => x.UserID == id))) return "No staff user has that id.";
            return null;
        }
    }
}
