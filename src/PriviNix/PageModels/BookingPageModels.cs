using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CustomCalendar;
using FreshMvvm;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using Xamarin.Forms;

namespace PriviNix
{
    public class TimeSlot : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public TimeSpan Time { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsSelected { get; set; }
    }

    static class BookingTimes
    {
        public static readonly CultureInfo Culture = CultureInfo.GetCultureInfo("en-US");

        public static string Time(TimeSpan time) => DateTime.Today.Add(time).ToString("h:mm tt", Culture);

        public static DateTime Day(DateRange dates) => (dates?.StartDate ?? DateTime.Today).Date;

        public static async Task<List<T>> Load<T>(Func<Task<ServiceResult<List<T>>>> call) => (await call()).Data ?? new List<T>();

        public static void Select<T>(IEnumerable<T> items, T chosen, Action<T, bool> set)
        {
            foreach (var item in items)
                set(item, Equals(item, chosen));
        }
    }

    public class BookingCalendarPageModel : FreshBasePageModel
    {
        List<AmenityModel> allAmenities = new List<AmenityModel>();
        List<BookingModel> allBookings = new List<BookingModel>();
        DateRange selectedDates = new DateRange(DateTime.Today, DateTime.Today);

        public ObservableCollection<BuildingModel> Buildings { get; set; } = new ObservableCollection<BuildingModel>();
        public ObservableCollection<AmenityModel> Amenities { get; set; } = new ObservableCollection<AmenityModel>();
        public ObservableCollection<BookingModel> BookingList { get; set; } = new ObservableCollection<BookingModel>();
        public BuildingModel SelectedBuilding { get; set; }
        public AmenityModel SelectedAmenity { get; set; }
        public bool NoBookingsVisible => BookingList.Count == 0;
        public string BookingsCaption => $"Bookings on {BookingTimes.Day(SelectedDates).ToString("ddd, MMM d", BookingTimes.Culture)}";

        public DateRange SelectedDates
        {
            get => selectedDates;
            set { selectedDates = value; ShowBookings(); }
        }

        public ICommand OnBuildingSelected => new Command<BuildingModel>(SelectBuilding);
        public ICommand OnAmenitySelected => new Command<AmenityModel>(SelectAmenity);
        public ICommand OnBookingSelected => new Command<BookingModel>(async booking => await CoreMethods.PushPageModel<BookingDetailPageModel>(booking));
        public ICommand OnNewBookingTapped => new Command(async () => await CoreMethods.PushPageModel<CreateBookingPageModel>(new BookingModel
        {
            BuildingId = SelectedBuilding?.BuildingId ?? 0,
            AmenityId = SelectedAmenity?.Id ?? 0,
            Date = BookingTimes.Day(SelectedDates)
        }));

        public override async void Init(object initData)
        {
            Buildings = new ObservableCollection<BuildingModel>(await BookingTimes.Load(DataAccessService.GetBuildings));
            allAmenities = await BookingTimes.Load(DataAccessService.GetAmenities);
            SelectBuilding(Buildings.FirstOrDefault(b => allAmenities.Any(a => a.BuildingId == b.BuildingId)) ?? Buildings.FirstOrDefault());
            await LoadBookings();
        }

        public override async void ReverseInit(object returnedData)
        {
            if (returnedData is BookingModel booking)
            {
                SelectBuilding(Buildings.FirstOrDefault(b => b.BuildingId == booking.BuildingId));
                SelectAmenity(Amenities.FirstOrDefault(a => a.Id == booking.AmenityId));
                selectedDates = new DateRange(booking.Date, booking.Date);
                RaisePropertyChanged(nameof(SelectedDates));
            }
            await LoadBookings();
        }

        public async Task LoadBookings()
        {
            allBookings = await BookingTimes.Load(DataAccessService.GetBookings);
            ShowBookings();
        }

        void SelectBuilding(BuildingModel building)
        {
            BookingTimes.Select(Buildings, building, (b, on) => b.IsSelected = on);
            SelectedBuilding = building;
            Amenities = new ObservableCollection<AmenityModel>(allAmenities.Where(a => a.BuildingId == building?.BuildingId));
            SelectAmenity(Amenities.FirstOrDefault());
        }

        void SelectAmenity(AmenityModel amenity)
        {
            BookingTimes.Select(Amenities, amenity, (a, on) => a.IsSelected = on);
            SelectedAmenity = amenity;
            ShowBookings();
        }

        void ShowBookings()
        {
            var day = BookingTimes.Day(SelectedDates);
            BookingList = new ObservableCollection<BookingModel>(allBookings.Where(b => b.BuildingId == SelectedBuilding?.BuildingId
                && (SelectedAmenity == null || b.AmenityId == SelectedAmenity.Id) && b.Date.Date == day).OrderBy(b => b.TimeFrom));
            RaisePropertyChanged(nameof(BookingsCaption));
        }
    }

    public class BookingDetailPageModel : FreshBasePageModel
    {
        public BookingModel Booking { get; set; }
        public string Address { get; set; }
        public string BookingStatus { get; set; }
        public string Subtitle { get; set; }
        public View Notescontent { get; set; }
        public string Note { get; set; }
        public bool ButtonsVisible { get; set; }
        public bool IsApprovingOrDeclining { get; set; }
        public bool PopupIsVisible { get; set; }

        public string BookingIdString => $"Booking #{Booking?.Id}";
        public string BookingDate => Booking?.Date.ToString("ddd, MMM d, yyyy", BookingTimes.Culture);
        public string BookingTimeWindiw => Booking == null ? "" : $"{BookingTimes.Time(Booking.TimeFrom)} - {BookingTimes.Time(Booking.TimeTo)}";
        public string PayStatus => Booking?.IsPaid == true ? "paid" : "not paid";
        public bool FeeVisible => Booking != null && (Booking.BookingFee > 0 || Booking.SecurityDepositFee > 0);
        public bool DepositVisible => Booking != null && Booking.SecurityDepositFee > 0;

        public ICommand OnBackButtonTapped => new Command(async () => await CoreMethods.PopPageModel());
        public ICommand OnApproveButtonTapped => new Command(async () => await Decide(true));
        public ICommand OnDeclineButtonTapped => new Command(async () => await Decide(false));
        public ICommand OnViewGuestListTapped => new Command(() => PopupIsVisible = true);
        public ICommand OnClosePopupTapped => new Command(() => PopupIsVisible = false);

        public override async void Init(object initData)
        {
            Booking = (BookingModel)initData;
            Note = Booking.Note;
            ShowStatus();
            var comments = new StackLayout { Spacing = 4 };
            foreach (var comment in Booking.Comments?.Count > 0 ? Booking.Comments : new List<string> { "No comments." })
                comments.Children.Add(new Label { Text = comment, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            Notescontent = comments;
            var buildings = await BookingTimes.Load(DataAccessService.GetBuildings);
            Address = buildings.FirstOrDefault(b => b.BuildingId == Booking.BuildingId)?.BuildingShortAddress ?? "";
        }

        void ShowStatus()
        {
            BookingStatus = Booking.Status;
            Subtitle = Booking.Status == "Pending" ? "This booking is waiting for approval." : $"This booking was {Booking.Status?.ToLowerInvariant()}.";
            ButtonsVisible = Booking.CanBeApproved || Booking.CanBeDeclined;
        }

        async Task Decide(bool approve)
        {
            if (IsApprovingOrDeclining || !(approve ? Booking.CanBeApproved : Booking.CanBeDeclined))
                return;
            IsApprovingOrDeclining = true;
            var result = approve ? await DataAccessService.ApproveBooking(Booking.Id, Note) : await DataAccessService.DeclineBooking(Booking.Id, Note);
            IsApprovingOrDeclining = false;
            if (!result.Success)
            {
                await CoreMethods.DisplayAlert("Booking", result.Message, "OK");
                return;
            }
            Booking.Status = result.Data.Status;
            Booking.Note = result.Data.Note;
            ShowStatus();
            ButtonsVisible = false;
        }
    }

    public class CreateBookingPageModel : FreshBasePageModel
    {
        public static readonly TimeSpan FirstTime = TimeSpan.FromHours(7), LastTime = TimeSpan.FromHours(23), SlotLength = TimeSpan.FromMinutes(30);

        List<AmenityModel> allAmenities = new List<AmenityModel>();
        List<TenantModel> allTenants = new List<TenantModel>();
        List<BookingModel> allBookings = new List<BookingModel>();
        DateRange selectedDates = new DateRange(DateTime.Today, DateTime.Today);

        public ObservableCollection<BuildingModel> Buildings { get; set; } = new ObservableCollection<BuildingModel>();
        public ObservableCollection<AmenityModel> Amenities { get; set; } = new ObservableCollection<AmenityModel>();
        public ObservableCollection<TenantModel> Tenants { get; set; } = new ObservableCollection<TenantModel>();
        public ObservableCollection<TimeSlot> FromTimes { get; set; } = new ObservableCollection<TimeSlot>();
        public ObservableCollection<TimeSlot> ToTimes { get; set; } = new ObservableCollection<TimeSlot>();
        public BuildingModel SelectedBuilding { get; set; }
        public AmenityModel SelectedAmenity { get; set; }
        public TenantModel SelectedTenant { get; set; }
        public TimeSlot FromTime { get; set; }
        public TimeSlot ToTime { get; set; }
        public bool FromTimesVisible { get; set; } = true;
        public bool ToTimesVisible { get; set; }
        public bool IsBooking { get; set; }
        public string Message { get; set; }
        public bool MessageVisible => !string.IsNullOrEmpty(Message);
        public string FromTimeString => "From: " + (FromTime == null ? "choose a time" : BookingTimes.Time(FromTime.Time));
        public string ToTimeString => "To: " + (ToTime == null ? "choose a time" : BookingTimes.Time(ToTime.Time));

        public DateRange SelectedDates
        {
            get => selectedDates;
            set { selectedDates = value; RefreshSlots(); }
        }

        public ICommand OnBuildingSelected => new Command<BuildingModel>(SelectBuilding);
        public ICommand OnAmenitySelected => new Command<AmenityModel>(SelectAmenity);
        public ICommand OnTenantTapped => new Command<TenantModel>(tenant =>
        {
            BookingTimes.Select(Tenants, tenant, (t, on) => t.IsSelected = on);
            SelectedTenant = tenant;
        });
        public ICommand OnFromTimeSelected => new Command<TimeSlot>(SelectFromTime);
        public ICommand OnToTimeSelected => new Command<TimeSlot>(SelectToTime);
        public ICommand OnFromTimeCaptionTapped => new Command(() => { FromTimesVisible = !FromTimesVisible; ToTimesVisible = false; });
        public ICommand OnToTimeCaptionTapped => new Command(() => { ToTimesVisible = !ToTimesVisible; FromTimesVisible = false; });
        public ICommand OnBookTapped => new Command(async () => await Book());
        public ICommand OnCancelTapped => new Command(async () => await CoreMethods.PopPageModel());

        public override async void Init(object initData)
        {
            var start = initData as BookingModel;
            Buildings = new ObservableCollection<BuildingModel>(await BookingTimes.Load(DataAccessService.GetBuildings));
            allAmenities = await BookingTimes.Load(DataAccessService.GetAmenities);
            allTenants = await BookingTimes.Load(DataAccessService.GetTenants);
            allBookings = await BookingTimes.Load(DataAccessService.GetBookings);
            if (start != null && start.Date != default)
                selectedDates = new DateRange(start.Date, start.Date);
            RaisePropertyChanged(nameof(SelectedDates));
            SelectBuilding(Buildings.FirstOrDefault(b => b.BuildingId == start?.BuildingId) ?? Buildings.FirstOrDefault(b => allAmenities.Any(a => a.BuildingId == b.BuildingId)));
            if (start != null)
                SelectAmenity(Amenities.FirstOrDefault(a => a.Id == start.AmenityId) ?? SelectedAmenity);
        }

        void SelectBuilding(BuildingModel building)
        {
            BookingTimes.Select(Buildings, building, (b, on) => b.IsSelected = on);
            SelectedBuilding = building;
            Amenities = new ObservableCollection<AmenityModel>(allAmenities.Where(a => a.BuildingId == building?.BuildingId));
            foreach (var tenant in allTenants)
                tenant.IsSelected = false;
            SelectedTenant = null;
            Tenants = new ObservableCollection<TenantModel>(allTenants.Where(t => t.TenantUnits.Any(u => u.BuildingId == building?.BuildingId)));
            SelectAmenity(Amenities.FirstOrDefault());
        }

        void SelectAmenity(AmenityModel amenity)
        {
            BookingTimes.Select(Amenities, amenity, (a, on) => a.IsSelected = on);
            SelectedAmenity = amenity;
            RefreshSlots();
        }

        List<BookingModel> DayBookings()
        {
            var day = BookingTimes.Day(SelectedDates);
            return allBookings.Where(b => b.AmenityId == SelectedAmenity?.Id && b.Date.Date == day && b.Status != "Declined").ToList();
        }

        public static bool IsFree(IEnumerable<BookingModel> bookings, TimeSpan from, TimeSpan to) => !bookings.Any(b => b.TimeFrom < to && from < b.TimeTo);

        public void RefreshSlots()
        {
            var bookings = DayBookings();
            var hasAmenity = SelectedAmenity != null;
            var froms = new ObservableCollection<TimeSlot>();
            var tos = new ObservableCollection<TimeSlot>();
            for (var time = FirstTime; time < LastTime; time += SlotLength)
            {
                froms.Add(new TimeSlot { Time = time, IsAvailable = hasAmenity && IsFree(bookings, time, time + SlotLength) });
                tos.Add(new TimeSlot { Time = time + SlotLength, IsAvailable = hasAmenity && IsFree(bookings, time, time + SlotLength) });
            }
            FromTimes = froms;
            ToTimes = tos;
            FromTime = null;
            ToTime = null;
            FromTimesVisible = true;
            ToTimesVisible = false;
            Message = null;
        }

        void SelectFromTime(TimeSlot slot)
        {
            if (slot == null || !slot.IsAvailable)
            {
                Message = "That time is not available.";
                return;
            }
            BookingTimes.Select(FromTimes, slot, (s, on) => s.IsSelected = on);
            FromTime = slot;
            if (ToTime != null && (ToTime.Time <= slot.Time || !IsFree(DayBookings(), slot.Time, ToTime.Time)))
            {
                ToTime.IsSelected = false;
                ToTime = null;
            }
            Message = null;
            FromTimesVisible = false;
            ToTimesVisible = ToTime == null;
        }

        void SelectToTime(TimeSlot slot)
        {
            if (slot == null)
                return;
            if (FromTime == null)
                Message = "Choose the from-time first.";
            else if (slot.Time <= FromTime.Time)
                Message = "Choose a to-time after " + BookingTimes.Time(FromTime.Time) + ".";
            else if (!slot.IsAvailable || !IsFree(DayBookings(), FromTime.Time, slot.Time))
                Message = "That time is not available.";
            else
            {
                BookingTimes.Select(ToTimes, slot, (s, on) => s.IsSelected = on);
                ToTime = slot;
                Message = null;
                ToTimesVisible = false;
            }
        }

        async Task Book()
        {
            if (IsBooking)
                return;
            Message = SelectedAmenity == null ? "Choose an amenity." : SelectedTenant == null ? "Choose a tenant." : FromTime == null || ToTime == null ? "Choose the from-time and the to-time." : null;
            if (Message != null)
                return;
            IsBooking = true;
            var result = await DataAccessService.CreateBooking(new BookingModel
            {
                AmenityId = SelectedAmenity.Id,
                AmenityName = SelectedAmenity.Name,
                BuildingId = SelectedAmenity.BuildingId,
                TenantID = SelectedTenant.TenantID,
                TenantName = SelectedTenant.FullName,
                Date = BookingTimes.Day(SelectedDates),
                TimeFrom = FromTime.Time,
                TimeTo = ToTime.Time,
                BookingFee = SelectedAmenity.BookingFee,
                SecurityDepositFee = SelectedAmenity.SecurityDepositFee,
                LinkUrl = SelectedAmenity.LinkUrl
            });
            IsBooking = false;
            if (result.Success)
            {
                await CoreMethods.PopPageModel(result.Data);
                return;
            }
            allBookings = await BookingTimes.Load(DataAccessService.GetBookings);
            RefreshSlots();
            Message = result.Message;
        }
    }
}
