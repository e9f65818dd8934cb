using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MGDataAccessLibrary.Models;
using Newtonsoft.Json;
using PriviNix;

namespace MGDataAccessLibrary.Services
{
    /// <summary>
    /// When Success is false, Message holds text for the user and Data is left at its default.
    /// </summary>
    public class ServiceResult<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
        public string Message { get; set; }
    }

    public static class DataAccessService
    {
        /// <summary>
        /// One client is shared by every request.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();

        public static Task<ServiceResult<MessageResponse>> GetLatestVersion() => Get<MessageResponse>("version");

        public static Task<ServiceResult<LoginResponse>> Login(string email, string password) => Send<LoginResponse>(HttpMethod.Post, "login", new { Email = email, Password = password });

        public static Task<ServiceResult<MessageResponse>> ResetPassword(string email) => Send<MessageResponse>(HttpMethod.Post, "resetpassword", new { Email = email });

        /// <summary>
        /// Gives an empty list on failure or when Data is null; the error message is dropped.
        /// </summary>
        public static async Task<List<T>> Load<T>(this Task<ServiceResult<List<T>>> call) => (await call).Data ?? new List<T>();

        static Task<ServiceResult<T>> Get<T>(string path) => Send<T>(HttpMethod.Get, path);
        public static Task<ServiceResult<DashboardModel>> GetDashboard() => Get<DashboardModel>("dashboard");
        public static Task<ServiceResult<List<BuildingModel>>> GetBuildings() => Get<List<BuildingModel>>("buildings");
        public static Task<ServiceResult<List<TenantModel>>> GetTenants() => Get<List<TenantModel>>("tenants");
        public static Task<ServiceResult<List<PaymentModel>>> GetPayments() => Get<List<PaymentModel>>("payments");
        public static Task<ServiceResult<List<BankAccountModel>>> GetBankAccounts() => Get<List<BankAccountModel>>("bankaccounts");
        public static Task<ServiceResult<List<BankTransactionModel>>> GetTransactions() => Get<List<BankTransactionModel>>("transactions");
        public static Task<ServiceResult<List<TicketModel>>> GetTickets() => Get<List<TicketModel>>("tickets");
        public static Task<ServiceResult<List<CategoryModel>>> GetCategories() => Get<List<CategoryModel>>("categories");
        public static Task<ServiceResult<List<TagModel>>> GetTags() => Get<List<TagModel>>("tags");
        public static Task<ServiceResult<List<UserModel>>> GetUsers() => Get<List<UserModel>>("users");
        public static Task<ServiceResult<List<NotificationModel>>> GetNotifications() => Get<List<NotificationModel>>("notifications");
        public static Task<ServiceResult<List<AmenityModel>>> GetAmenities() => Get<List<AmenityModel>>("amenities");
        public static Task<ServiceResult<List<BookingModel>>> GetBookings() => Get<List<BookingModel>>("bookings");
        public static Task<ServiceResult<TicketModel>> UpdateTicket(TicketModel ticket) => Send<TicketModel>(HttpMethod.Put, $"tickets/{ticket.TicketId}", ticket);
        public static Task<ServiceResult<TicketModel>> CreateTicket(TicketModel ticket) => Send<TicketModel>(HttpMethod.Post, "tickets", ticket);
        public static Task<ServiceResult<TicketModel>> AddTicketFile(int ticketId, string fileName, PriviNix.Services.MGFileType fileType, byte[] content) => Send<TicketModel>(HttpMethod.Post, $"tickets/{ticketId}/files", new { FileName = fileName, FileType = fileType, Content = content });
        public static Task<ServiceResult<BookingModel>> CreateBooking(BookingModel booking) => Send<BookingModel>(HttpMethod.Post, "bookings", booking);
        /// <summary>
        /// The action segment is "approve" or "decline", chosen by the flag.
        /// </summary>
        public static Task<ServiceResult<BookingModel>> DecideBooking(int id, bool approve, string note) => Send<BookingModel>(HttpMethod.Post, $"bookings/{id}/{(approve ? "approve" : "decline")}", new { Note = note });

        static async Task<ServiceResult<T>> Send<T>(HttpMethod method, string path, object body = null)
        {
            try
            {
                // Any trailing slash on CompanyURL is trimmed first. So a base of "host/" and the
                // path "tickets" give "host/api/tickets".
                var request = new HttpRequestMessage(method, $"{App.CompanyURL?.TrimEnd('/')}/api/{path}");
                // The stored token is sent as-is, with no scheme. TryAddWithoutValidation skips
                // the header format check. With no saved token the value is "".
                request.Headers.TryAddWithoutValidation("Authorization", Settings.AccessToken);
                // Only calls that pass a body send JSON. GET requests never do.
                if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using var response = await Http.SendAsync(request);
                var text = await response.Content.ReadAsStringAsync();
                // A 2xx body is read as T. Otherwise the body is read as a MessageResponse, with
                // parse errors suppressed; if that fails, the fallback text is used, e.g. "The
                // server answered 500.". An exception while reading a 2xx body ends in the catch
                // below.
                return response.IsSuccessStatusCode ? new ServiceResult<T> { Success = true, Data = JsonConvert.DeserializeObject<T>(text) }
                    : new ServiceResult<T> { Message = JsonConvert.DeserializeObject<MessageResponse>(text, new JsonSerializerSettings { Error = (sender, e) => e.ErrorContext.Handled = true })?.Message ?? $"The server answered {(int)response.StatusCode}." };
            }
            catch (Exception e)
            {
                // Covers network failures and any other exception thrown above, so Send never
                // throws.
                return new ServiceResult<T> { Message = "Could not reach the server: " + e.Message };
            }
        }
    }
}
