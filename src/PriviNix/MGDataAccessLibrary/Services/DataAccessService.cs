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
    public class ServiceResult<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
        public string Message { get; set; }
        public int StatusCode { get; set; }
    }

    public static class DataAccessService
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static Task<ServiceResult<VersionModel>> GetLatestVersion() => Send<VersionModel>(HttpMethod.Get, "version");

        public static async Task<ServiceResult<LoginResponse>> Login(string email, string password)
        {
            var result = await Send<LoginResponse>(HttpMethod.Post, "login", new { Email = email, Password = password });
            if (result.Success) Settings.AccessToken = result.Data.AccessToken;
            return result;
        }

        public static async Task<ServiceResult<string>> ResetPassword(string email)
        {
            var result = await Send<MessageResponse>(HttpMethod.Post, "resetpassword", new { Email = email });
            var message = result.Success ? result.Data?.Message : result.Message;
            return new ServiceResult<string> { Success = result.Success, Data = message, Message = message, StatusCode = result.StatusCode };
        }

        public static Task<ServiceResult<DashboardModel>> GetDashboard() => Send<DashboardModel>(HttpMethod.Get, "dashboard");
        public static Task<ServiceResult<List<BuildingModel>>> GetBuildings() => Send<List<BuildingModel>>(HttpMethod.Get, "buildings");
        public static Task<ServiceResult<List<TenantModel>>> GetTenants() => Send<List<TenantModel>>(HttpMethod.Get, "tenants");
        public static Task<ServiceResult<List<PaymentModel>>> GetPayments() => Send<List<PaymentModel>>(HttpMethod.Get, "payments");
        public static Task<ServiceResult<List<BankAccountModel>>> GetBankAccounts() => Send<List<BankAccountModel>>(HttpMethod.Get, "bankaccounts");
        public static Task<ServiceResult<List<BankTransactionModel>>> GetTransactions() => Send<List<BankTransactionModel>>(HttpMethod.Get, "transactions");
        public static Task<ServiceResult<List<TicketModel>>> GetTickets() => Send<List<TicketModel>>(HttpMethod.Get, "tickets");
        public static Task<ServiceResult<List<CategoryModel>>> GetCategories() => Send<List<CategoryModel>>(HttpMethod.Get, "categories");
        public static Task<ServiceResult<List<TagModel>>> GetTags() => Send<List<TagModel>>(HttpMethod.Get, "tags");
        public static Task<ServiceResult<List<UserModel>>> GetUsers() => Send<List<UserModel>>(HttpMethod.Get, "users");
        public static Task<ServiceResult<List<NotificationModel>>> GetNotifications() => Send<List<NotificationModel>>(HttpMethod.Get, "notifications");
        public static Task<ServiceResult<List<AmenityModel>>> GetAmenities() => Send<List<AmenityModel>>(HttpMethod.Get, "amenities");
        public static Task<ServiceResult<List<BookingModel>>> GetBookings() => Send<List<BookingModel>>(HttpMethod.Get, "bookings");
        public static Task<ServiceResult<TicketModel>> UpdateTicket(TicketModel ticket) => Send<TicketModel>(HttpMethod.Put, $"tickets/{ticket.TicketId}", ticket);
        public static Task<ServiceResult<TicketModel>> CreateTicket(TicketModel ticket) => Send<TicketModel>(HttpMethod.Post, "tickets", ticket);
        public static Task<ServiceResult<BookingModel>> CreateBooking(BookingModel booking) => Send<BookingModel>(HttpMethod.Post, "bookings", booking);
        public static Task<ServiceResult<BookingModel>> ApproveBooking(int id, string note) => Send<BookingModel>(HttpMethod.Post, $"bookings/{id}/approve", new { Note = note });
        public static Task<ServiceResult<BookingModel>> DeclineBooking(int id, string note) => Send<BookingModel>(HttpMethod.Post, $"bookings/{id}/decline", new { Note = note });

        static async Task<ServiceResult<T>> Send<T>(HttpMethod method, string path, object body = null)
        {
            try
            {
                var request = new HttpRequestMessage(method, $"{App.CompanyURL?.TrimEnd('/')}/api/{path}");
                if (!string.IsNullOrEmpty(Settings.AccessToken)) request.Headers.TryAddWithoutValidation("Authorization", Settings.AccessToken);
                if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var response = await Http.SendAsync(request))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    var code = (int)response.StatusCode;
                    if (response.IsSuccessStatusCode)
                        return new ServiceResult<T> { Success = true, Data = JsonConvert.DeserializeObject<T>(text), StatusCode = code };
                    string message = null;
                    try { message = JsonConvert.DeserializeObject<MessageResponse>(text)?.Message; } catch (JsonException) { }
                    return new ServiceResult<T> { Message = message ?? $"The server answered {code} {response.ReasonPhrase}.", StatusCode = code };
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException || e is UriFormatException || e is InvalidOperationException)
            {
                return new ServiceResult<T> { Message = "Could not reach the server: " + e.Message };
            }
        }
    }
}
