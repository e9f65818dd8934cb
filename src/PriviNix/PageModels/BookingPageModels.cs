/*
 * Screens for amenity bookings. BookingBasePageModel loads buildings, amenities and bookings and
 * keeps one selected building, amenity and day. Changing the building, the amenity or the dates
 * ends in the subclass's Refresh. The calendar lists the day's bookings and pushes the detail or
 * create page. The create page pops back with the new booking, which the calendar receives in
 * ReverseInit to reselect its building, day and amenity. The detail page shows one booking and
 * approves or declines it. The create page builds half-hour slots, checks them for overlaps
 * against the loaded bookings, and submits the booking.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// <summary>
    /// IsAvailable is computed when Refresh builds the slot lists and is not updated afterwards.
    /// </summary>
    public class TimeSlot : Selectable
    {
        public TimeSpan Time { get; set; }
        public bool IsAvailable { get; set; }
    }

    public abstract class BookingBasePageModel : FreshBasePageModel
    {
        /// <summary>
        /// Null until Load completes; FirstWithAmenities and SelectBuilding read it.
        /// </summary>
        protected List<AmenityModel> allAmenities;
        protected List<BookingModel> allBookings = new();
        /// <summary>
        /// Backing field, so SetDay can change the day without triggering Refresh.
        /// </summary>
        DateRange selectedDates = new DateRange(DateTime.Today, DateTime.Today);

        public ObservableCollection<BuildingModel> Buildings { get; set; }
        public ObservableCollection<AmenityModel> Amenities { get; set; }
        public BuildingModel SelectedBuilding { get; set; }
        public AmenityModel SelectedAmenity { get; set; }
        /// <summary>
        /// Assigning through the property, as the calendar binding does, refreshes the lists right
        /// away.
        /// </summary>
        public DateRange SelectedDates
        {
            get => selectedDates;
            set
            {
                selectedDates = value;
                Refresh();
            }
        }
        /// <summary>
        /// Only the start date matters; the time is stripped, and a null range means today.
        /// </summary>
        protected DateTime Day => (SelectedDates?.StartDate ?? DateTime.Today).Date;

        public ICommand OnBuildingSelected => new Command<BuildingModel>(SelectBuilding);
        public ICommand OnAmenitySelected => new Command<AmenityModel>(SelectAmenity);

        /// <summary>
        /// A null day compares false in the lifted comparison and skips SetDay, as does
        /// DateTime.MinValue. SetDay does not refresh, so callers select a building afterwards, and
        /// that selection triggers Refresh.
        /// </summary>
        protected async Task Load(DateTime? day)
        {
            Buildings = new(await DataAccessService.GetBuildings().Load());
            allAmenities = await DataAccessService.GetAmenities().Load();
            allBookings = await DataAccessService.GetBookings().Load();
            if (day > DateTime.MinValue)
                SetDay(day.Value);
        }

        /// <summary>
        /// Notifies the view of the new range but deliberately skips Refresh; callers run
        /// SelectAmenity or Refresh next.
        /// </summary>
        protected void SetDay(DateTime day)
        {
            selectedDates = new DateRange(day, day);
            RaisePropertyChanged(nameof(SelectedDates));
        }

        /// <summary>
        /// The first building that owns at least one amenity, or null if none does.
        /// </summary>
        protected BuildingModel FirstWithAmenities => Buildings.FirstOrDefault(b => allAmenities.Any(a => a.BuildingId == b.BuildingId));

        /// <summary>
        /// A null building leaves Amenities empty, because no BuildingId equals null. Either way,
        /// the first amenity or null is then selected, which ends in Refresh.
        /// </summary>
        protected virtual void SelectBuilding(BuildingModel building)
        {
            Buildings.SelectOnly(building);
            SelectedBuilding = building;
            Amenities = new(allAmenities.Where(a => a.BuildingId == building?.BuildingId));
            SelectAmenity(Amenities.FirstOrDefault());
        }

        /// <summary>
        /// A null amenity is accepted; Refresh treats it as "no amenity".
        /// </summary>
        protected void SelectAmenity(AmenityModel amenity)
        {
            Amenities.SelectOnly(amenity);
            SelectedAmenity = amenity;
            Refresh();
        }

        protected abstract void Refresh();

        /// <summary>
        /// Shared formatter that reuses the converter, so 14:30 reads "2:30 PM".
        /// </summary>
        public static string Time(TimeSpan time) => (string)new TimeSpanToTimeConverter().Convert(time, null, null, null);
    }

    public class BookingCalendarPageModel : BookingBasePageModel
    {
        public ObservableCollection<BookingModel> BookingList { get; set; } = new();
        public bool NoBookingsVisible => BookingList.Count == 0;
        public string BookingsCaption => $"Bookings on {Day.ToString("ddd, MMM d", Formats.En)}";

        /// <summary>
        /// The detail page receives this same BookingModel instance, so status changes made there
        /// land on it.
        /// </summary>
        public ICommand OnBookingSelected => new Command<BookingModel>(async booking => await CoreMethods.PushPageModel<BookingDetailPageModel>(booking));
        /// <summary>
        /// Prefills the current building, amenity and day, using 0 where nothing is selected; the
        /// create page falls back to defaults when an id finds no match.
        /// </summary>
        public ICommand OnNewBookingTapped => new Command(async () => await CoreMethods.PushPageModel<CreateBookingPageModel>(new BookingModel
        {
            BuildingId = SelectedBuilding?.BuildingId ?? 0,
            AmenityId = SelectedAmenity?.Id ?? 0,
            Date = Day
        }));

        /// <summary>
        /// Loads without a day so today stays selected, then prefers a building that has amenities.
        /// </summary>
        public override async void Init(object initData)
        {
            await Load(null);
            SelectBuilding(FirstWithAmenities ?? Buildings.FirstOrDefault());
        }

        /// <summary>
        /// Bookings are reloaded first so a newly created booking is included. The order of steps
        /// matters: SelectBuilding rebuilds Amenities before SelectAmenity looks up the id, and
        /// SetDay runs before the Refresh inside SelectAmenity so the booking's day is shown. The
        /// final Refresh covers returns without a booking.
        /// </summary>
        public override async void ReverseInit(object returnedData)
        {
            allBookings = await DataAccessService.GetBookings().Load();
            if (returnedData is BookingModel booking)
            {
                SelectBuilding(Buildings.FirstOrDefault(b => b.BuildingId == booking.BuildingId));
                SetDay(booking.Date);
                SelectAmenity(Amenities.FirstOrDefault(a => a.Id == booking.AmenityId));
            }
            Refresh();
        }

        /// <summary>
        /// Keeps bookings for the selected building and day, and for the selected amenity when
        /// there is one, ordered by start time. With no building selected, the list is empty.
        /// </summary>
        protected override void Refresh()
        {
            BookingList = new(allBookings.Where(b => b.BuildingId == SelectedBuilding?.BuildingId
                && (SelectedAmenity == null || b.AmenityId == SelectedAmenity.Id) && b.Date.Date == Day).OrderBy(b => b.TimeFrom));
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
        public string BookingDate => Booking?.Date.ToString("ddd, MMM d, yyyy", Formats.En);
        public string BookingTimeWindiw => Booking == null ? "" : $"{BookingBasePageModel.Time(Booking.TimeFrom)} - {BookingBasePageModel.Time(Booking.TimeTo)}";
        public string PayStatus => Booking?.IsPaid == true ? "paid" : "not paid";
        /// <summary>
        /// Lifted comparisons on a null Booking give false, so both flags stay hidden until a
        /// booking is set.
        /// </summary>
        public bool FeeVisible => Booking?.BookingFee > 0 || DepositVisible;
        public bool DepositVisible => Booking?.SecurityDepositFee > 0;

        public ICommand OnBackButtonTapped => new Command(async () => await CoreMethods.PopPageModel());
        public ICommand OnApproveButtonTapped => new Command(() => Decide(true));
        public ICommand OnDeclineButtonTapped => new Command(() => Decide(false));
        public ICommand OnViewGuestListTapped => new Command(() => PopupIsVisible = true);
        public ICommand OnClosePopupTapped => new Command(() => PopupIsVisible = false);

        /// <summary>
        /// initData must be a BookingModel. An empty comment list yields a single "No comments."
        /// label. The address is looked up afterwards and falls back to "" when no building
        /// matches.
        /// </summary>
        public override async void Init(object initData)
        {
            Booking = (BookingModel)initData;
            Note = Booking.Note;
            ShowStatus();
            var comments = new StackLayout { Spacing = 4 };
            foreach (var comment in Booking.Comments.DefaultIfEmpty("No comments."))
                comments.Children.Add(new Label { Text = comment, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            Notescontent = comments;
            Address = (await DataAccessService.GetBuildings().Load()).FirstOrDefault(b => b.BuildingId == Booking.BuildingId)?.BuildingShortAddress ?? "";
        }

        /// <summary>
        /// A status of "Approved" gives "This booking was approved."; the approve and decline
        /// buttons show only while the booking can still be approved.
        /// </summary>
        void ShowStatus()
        {
            BookingStatus = Booking.Status;
            Subtitle = Booking.CanBeApproved ? "This booking is waiting for approval." : $"This booking was {Booking.Status.ToLowerInvariant()}.";
            ButtonsVisible = Booking.CanBeApproved;
        }

        /// <summary>
        /// The flag blocks repeated taps while a request is in flight, and bookings that can no
        /// longer be approved are skipped. The edited Note is sent with the decision. On failure,
        /// the server message is shown and the booking is left unchanged. On success, the returned
        /// status and note are copied in, and ShowStatus updates the subtitle and buttons.
        /// </summary>
        async void Decide(bool approve)
        {
            if (IsApprovingOrDeclining || !Booking.CanBeApproved)
                return;
            IsApprovingOrDeclining = true;
            var result = await DataAccessService.DecideBooking(Booking.Id, approve, Note);
            IsApprovingOrDeclining = false;
            if (!result.Success)
            {
                await CoreMethods.DisplayAlert("Booking", result.Message, "OK");
                return;
            }
            Booking.Status = result.Data.Status;
            Booking.Note = result.Data.Note;
            ShowStatus();
        }
    }

    public class CreateBookingPageModel : BookingBasePageModel
    {
        /// <summary>
        /// Length of each bookable step; both slot lists are multiples of it.
        /// </summary>
        static readonly TimeSpan Slot = TimeSpan.FromMinutes(30);
        /// <summary>
        /// Loaded in Init before Load, because the SelectBuilding override reads it.
        /// </summary>
        List<TenantModel> allTenants;

        public ObservableCollection<TenantModel> Tenants { get; set; }
        public ObservableCollection<TimeSlot> FromTimes { get; set; }
        public ObservableCollection<TimeSlot> ToTimes { get; set; }
        public TenantModel SelectedTenant { get; set; }
        public TimeSlot FromTime { get; set; }
        public TimeSlot ToTime { get; set; }
        public bool FromTimesVisible { get; set; } = true;
        public bool ToTimesVisible { get; set; }
        public bool IsBooking { get; set; }
        public string Message { get; set; }
        public bool MessageVisible => !string.IsNullOrEmpty(Message);
        public string FromTimeString => "From: " + (FromTime == null ? "choose a time" : Time(FromTime.Time));
        public string ToTimeString => "To: " + (ToTime == null ? "choose a time" : Time(ToTime.Time));

        public ICommand OnTenantTapped => new Command<TenantModel>(tenant =>
        {
            Tenants.SelectOnly(tenant);
            SelectedTenant = tenant;
        });
        public ICommand OnFromTimeSelected => new Command<TimeSlot>(SelectFromTime);
        public ICommand OnToTimeSelected => new Command<TimeSlot>(SelectToTime);
        public ICommand OnFromTimeCaptionTapped => new Command(() =>
        {
            FromTimesVisible = !FromTimesVisible;
            ToTimesVisible = false;
        });
        public ICommand OnToTimeCaptionTapped => new Command(() =>
        {
            ToTimesVisible = !ToTimesVisible;
            FromTimesVisible = false;
        });
        public ICommand OnBookTapped => new Command(Book);
        public ICommand OnCancelTapped => new Command(async () => await CoreMethods.PopPageModel());

        /// <summary>
        /// Tenants are loaded before Load, which sets the prefilled day; a default date equals
        /// MinValue and keeps today. The building falls back to the first one with amenities. The
        /// amenity falls back to the one SelectBuilding already chose.
        /// </summary>
        public override async void Init(object initData)
        {
            var start = (BookingModel)initData;
            allTenants = await DataAccessService.GetTenants().Load();
            await Load(start.Date);
            SelectBuilding(Buildings.FirstOrDefault(b => b.BuildingId == start.BuildingId) ?? FirstWithAmenities);
            SelectAmenity(Amenities.FirstOrDefault(a => a.Id == start.AmenityId) ?? SelectedAmenity);
        }

        /// <summary>
        /// Clears any tenant choice and offers only tenants with a unit in this building. The base
        /// call comes last, and its Refresh resets the times.
        /// </summary>
        protected override void SelectBuilding(BuildingModel building)
        {
            allTenants.SelectOnly(null);
            SelectedTenant = null;
            Tenants = new(allTenants.Where(t => t.TenantUnits.Any(u => u.BuildingId == building?.BuildingId)));
            base.SelectBuilding(building);
        }

        /// <summary>
        /// Treats times as half-open ranges. An existing booking from 10:00 to 11:00 leaves
        /// 11:00–11:30 free but blocks 10:30–11:30. Only bookings for the same amenity and day that
        /// are not "Declined" count. With no amenity selected, nothing is free.
        /// </summary>
        bool IsFree(TimeSpan from, TimeSpan to) => SelectedAmenity != null
            && !allBookings.Any(b => b.AmenityId == SelectedAmenity.Id && b.Date.Date == Day && b.Status != "Declined" && b.TimeFrom < to && from < b.TimeTo);

        protected override void Refresh()
        {
            // Indexes 14 to 45 times 30 minutes give start times from 7:00 to 22:30. To-times run
            // from 7:30 to 23:00, and each is marked by the half hour that ends at it, so longer
            // spans are checked again in SelectToTime. Every call resets both chosen times and the
            // message.
            var times = Enumerable.Range(14, 32).Select(i => TimeSpan.FromTicks(Slot.Ticks * i)).ToList();
            FromTimes = new(times.Select(t => new TimeSlot { Time = t, IsAvailable = IsFree(t, t + Slot) }));
            ToTimes = new(times.Select(t => new TimeSlot { Time = t + Slot, IsAvailable = IsFree(t, t + Slot) }));
            FromTime = ToTime = null;
            FromTimesVisible = true;
            ToTimesVisible = false;
            Message = null;
        }

        /// <summary>
        /// An unavailable slot only sets the message and changes nothing else. A chosen to-time is
        /// kept while it is still later and the whole span is free; otherwise it is cleared. The
        /// to-list opens only when a to-time is still needed.
        /// </summary>
        void SelectFromTime(TimeSlot slot)
        {
            Message = slot.IsAvailable ? null : "That time is not available.";
            if (Message != null)
                return;
            FromTimes.SelectOnly(slot);
            FromTime = slot;
            if (ToTime != null && (ToTime.Time <= slot.Time || !IsFree(slot.Time, ToTime.Time)))
            {
                ToTime.IsSelected = false;
                ToTime = null;
            }
            FromTimesVisible = false;
            ToTimesVisible = ToTime == null;
        }

        /// <summary>
        /// Checks, in order, that a from-time exists, that this slot ends strictly after it, and
        /// that the whole span is free. The last check catches bookings inside the span: from 9:00
        /// to 11:00 fails when 10:00–10:30 is booked.
        /// </summary>
        void SelectToTime(TimeSlot slot)
        {
            Message = FromTime == null ? "Choose the from-time first."
                : slot.Time <= FromTime.Time ? "Choose a to-time after " + Time(FromTime.Time) + "."
                : !IsFree(FromTime.Time, slot.Time) ? "That time is not available." : null;
            if (Message != null)
                return;
            ToTimes.SelectOnly(slot);
            ToTime = slot;
            ToTimesVisible = false;
        }

        /// <summary>
        /// Validates the amenity, then the tenant, then both times. IsBooking blocks a second
        /// submission while one is in flight. The building comes from the amenity. On success, the
        /// page pops and passes the created booking to the calendar. On failure, bookings are
        /// reloaded and the slots rebuilt, and the server message is set last because Refresh
        /// clears Message.
        /// </summary>
        async void Book()
        {
            Message = SelectedAmenity == null ? "Choose an amenity." : SelectedTenant == null ? "Choose a tenant." : FromTime == null || ToTime == null ? "Choose the from-time and the to-time." : null;
            if (IsBooking || Message != null)
                return;
            IsBooking = true;
            var result = await DataAccessService.CreateBooking(new BookingModel
            {
                AmenityId = SelectedAmenity.Id,
                BuildingId = SelectedAmenity.BuildingId,
                TenantID = SelectedTenant.TenantID,
                Date = Day,
                TimeFrom = FromTime.Time,
                TimeTo = ToTime.Time
            });
            IsBooking = false;
            if (result.Success)
            {
                await CoreMethods.PopPageModel(result.Data);
                return;
            }
            allBookings = await DataAccessService.GetBookings().Load();
            Refresh();
            Message = result.Message;
        }
    }
}
