/*
 * Backs the tenants list and a read-only tenant detail page. The list filters the inherited
 * Tenants collection by active state and by building, unit and name through MatchesFilter. Tapping
 * a row passes that TenantModel to TenantDetailPageModel. Its Init copies the fields shown and its
 * commands open mail or phone links for them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using FreshMvvm;
using MGDataAccessLibrary.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviNix
{
    public class TenantsPageModel : BaseDetailPage
    {
        public ObservableCollection<TenantModel> TenantList { get; set; }
        public bool SelectedActiveTenantFilter { get; set; }
        public bool SelectedInActiveTenantFilter { get; set; }

        /// <summary>
        /// A new command is made on each read. The tapped row's item arrives as the parameter and
        /// becomes the detail model's initData.
        /// </summary>
        public ICommand OnTenantSelected => new Command<TenantModel>(async tenant => await CoreMethods.PushPageModel<TenantDetailPageModel>(tenant));

        public override async void Init(object initData)
        {
            FilterView = new TenantFilterSelectView(this);
            await LoadFilterData();
            ApplyFilter();
        }

        protected override void ToggleStatus(string status)
        {
            // Any status other than "Active" toggles the inactive flag.
            if (status == "Active")
                SelectedActiveTenantFilter = !SelectedActiveTenantFilter;
            else
                SelectedInActiveTenantFilter = !SelectedInActiveTenantFilter;
            // Example: both ticked gives "Active" and "Inactive" to Names. With none ticked, Names
            // gets an empty sequence.
            SelectedStatusFlagsString = Names(new[] { SelectedActiveTenantFilter ? "Active" : null, SelectedInActiveTenantFilter ? "Inactive" : null }.Where(s => s != null));
        }

        public override void ApplyFilter()
        {
            // When both flags are equal (both or neither ticked), active state is not filtered.
            // With only Inactive ticked, only tenants with IsActive false are kept. A tenant with
            // no units is matched on name alone, with building and unit 0. Otherwise the tenant
            // passes if any one of its units matches.
            TenantList = new ObservableCollection<TenantModel>(Tenants.Where(t =>
                (SelectedActiveTenantFilter == SelectedInActiveTenantFilter || t.IsActive == SelectedActiveTenantFilter)
                && (t.TenantUnits.Count == 0 ? MatchesFilter(0, 0, 0, null, null, t.FullName) : t.TenantUnits.Any(u => MatchesFilter(u.BuildingId, u.UnitId, 0, null, null, t.FullName)))));
        }
    }

    public class TenantsPage : PlainListPage
    {
        /// <summary>
        /// The IsActive line shows as "Active: True" or "Active: False".
        /// </summary>
        public TenantsPage() : base("Tenants", "TenantList", "OnTenantSelected", "FullName", "FirstUnitAddress", "IsActive|Active: {0}")
        {
            AddFilter();
        }
    }

    public class TenantDetailPageModel : FreshBasePageModel
    {
        public string FullName { get; set; }
        public List<UnitModel> TenantUnits { get; set; }
        /// <summary>
        /// Null TenantUnits gives false, because a lifted comparison with null is false.
        /// </summary>
        public bool HasUnits => TenantUnits?.Count > 0;
        /// <summary>
        /// 28 per unit: 3 units give 84, and null gives 0.
        /// </summary>
        public double UnitsListHeight => (TenantUnits?.Count ?? 0) * 28;
        public string TenantEmailAddress { get; set; }
        public string TenantHomePhone { get; set; }
        public string TenantCellPhone { get; set; }

        /// <summary>
        /// An empty address still opens the bare "mailto:" URI.
        /// </summary>
        public ICommand OnEmailTenantTapped => new Command(async () => await Launcher.OpenAsync("mailto:" + TenantEmailAddress));
        public ICommand OnHomePhoneTenantTapped => new Command(async () => await Launcher.OpenAsync("tel:" + TenantHomePhone));
        public ICommand OnCellPhoneTenantTapped => new Command(async () => await Launcher.OpenAsync("tel:" + TenantCellPhone));
        public ICommand OnBackButtonTapped => new Command(async () => await CoreMethods.PopPageModel());

        public override void Init(object initData)
        {
            // initData must be a TenantModel: another type throws InvalidCastException, and null
            // fails on the next line.
            var tenant = (TenantModel)initData;
            FullName = tenant.FullName;
            TenantUnits = tenant.TenantUnits;
            TenantEmailAddress = tenant.TenantEmailAddress;
            TenantHomePhone = tenant.TenantHomePhone;
            TenantCellPhone = tenant.TenantCellPhone;
        }
    }
}
