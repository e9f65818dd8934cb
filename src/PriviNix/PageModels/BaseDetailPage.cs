/*
 * Base page model for list pages that have a filter panel. LoadFilterData loads buildings and
 * tenants; units are always derived from the chosen buildings. Tap commands toggle selections and
 * expanded sections, and computed strings summarize each criterion for display. Subclasses
 * override ToggleStatus and ApplyFilter and call MatchesFilter for each record. The Apply command
 * hides the panel before calling ApplyFilter. Call LoadFilterData before filtering: until then,
 * the collections are empty and every building, unit and tenant criterion passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    public class BaseDetailPage : FreshBasePageModel
    {
        /// <summary>
        /// Means "no restriction" in every summary string. FilterFieldStringToColor also greys
        /// fields that equal it, so the two must stay in step.
        /// </summary>
        public const string AllWord = "All";

        public string FilterKeywords { get; set; }
        public ObservableCollection<BuildingModel> Buildings { get; set; } = new ObservableCollection<BuildingModel>();
        public ObservableCollection<UnitModel> Units { get; set; } = new ObservableCollection<UnitModel>();
        public ObservableCollection<TenantModel> Tenants { get; set; } = new ObservableCollection<TenantModel>();
        public bool FilterBuildingsExpanded { get; set; }
        public bool FilterUnitsExpanded { get; set; }
        public bool FilterTenantsExpanded { get; set; }
        public bool FilterStatusExpanded { get; set; }
        public bool FilterDueDateExpanded { get; set; }
        public DateRange SelectedDateRange { get; set; }
        public double? FilterAmountFrom { get; set; }
        public double? FilterAmountTo { get; set; }
        public string SelectedStatusFlagsString { get; set; } = AllWord;
        public View FilterView { get; set; }
        public bool FilterVisible { get; set; }
        public bool ListVisible => !FilterVisible;

        /// <summary>
        /// With no selection this shows "All"; two selected buildings show as "A, B".
        /// </summary>
        public string SelectedBuildingsString => Names(Buildings.Where(b => b.IsSelected).Select(b => b.BuildingShortAddress));
        public string SelectedUnitString => Names(Units.Where(u => u.IsSelected).Select(u => u.UnitName));
        public string SelectedTenantString => Names(Tenants.Where(t => t.IsSelected).Select(t => t.FullName));
        /// <summary>
        /// The "/" in the format is the culture's date separator, since interpolation uses the
        /// current culture.
        /// </summary>
        public string SelectedDateRangeString => SelectedDateRange == null ? AllWord : $"{SelectedDateRange.StartDate:MM/dd/yyyy} - {SelectedDateRange.EndDate:MM/dd/yyyy}";
        /// <summary>
        /// Both bounds null gives "All". Only a To bound of 500 gives "$0.00 - $500.00". Only a
        /// From bound of 100 gives "$100.00 - any".
        /// </summary>
        public string FilterAmountString => FilterAmountFrom == null && FilterAmountTo == null ? AllWord : $"{Money(FilterAmountFrom ?? 0)} - {(FilterAmountTo == null ? "any" : Money(FilterAmountTo.Value))}";

        /// <summary>
        /// Selecting or deselecting a building changes which units are offered, so the unit list is
        /// rebuilt.
        /// </summary>
        public ICommand OnBuildingTapped => new Command<BuildingModel>(building =>
        {
            building.IsSelected = !building.IsSelected;
            RefreshUnits();
        });

        public ICommand OnUnitTapped => new Command<UnitModel>(unit =>
        {
            unit.IsSelected = !unit.IsSelected;
            RaisePropertyChanged(nameof(SelectedUnitString));
        });

        public ICommand OnTenantTapped => new Command<TenantModel>(tenant =>
        {
            tenant.IsSelected = !tenant.IsSelected;
            RaisePropertyChanged(nameof(SelectedTenantString));
        });

        public ICommand OnExpandFilterTapped => new Command<string>(ToggleFilterSection);

        public ICommand SetFilterStatus => new Command<string>(ToggleStatus);

        /// <summary>
        /// Cancel returns null and leaves the bounds untouched. "100-500" sets 100 and 500. "250"
        /// sets both bounds to 250. An empty answer clears both bounds. "-500" sets only the upper
        /// bound. Text after a second dash is ignored, so negative amounts cannot be entered.
        /// </summary>
        public ICommand OnExpandAmountFilterTapped => new Command(async () =>
        {
            var answer = await CurrentPage.DisplayPromptAsync("Amount", "Enter a range such as 100-500 (empty for all)", "OK", "Cancel", initialValue: "");
            if (answer == null)
                return;
            var parts = answer.Split('-').Select(p => p.Trim()).ToArray();
            FilterAmountFrom = ParseAmount(parts[0]);
            FilterAmountTo = parts.Length > 1 ? ParseAmount(parts[1]) : FilterAmountFrom;
        });

        public ICommand OnFilterTapped => new Command(() => FilterVisible = !FilterVisible);

        /// <summary>
        /// The panel is hidden first, then the subclass reloads its list.
        /// </summary>
        public ICommand OnApplyFilterTapped => new Command(() =>
        {
            FilterVisible = false;
            ApplyFilter();
        });

        /// <summary>
        /// The section strings must match the command parameters sent by the view; unknown names
        /// are ignored.
        /// </summary>
        protected virtual void ToggleFilterSection(string section)
        {
            switch (section)
            {
                case "Buildings":
                    FilterBuildingsExpanded = !FilterBuildingsExpanded;
                    break;
                case "Units":
                    FilterUnitsExpanded = !FilterUnitsExpanded;
                    break;
                case "Tenants":
                    FilterTenantsExpanded = !FilterTenantsExpanded;
                    break;
                case "Status":
                    FilterStatusExpanded = !FilterStatusExpanded;
                    break;
                case "DueDates":
                    FilterDueDateExpanded = !FilterDueDateExpanded;
                    break;
            }
        }

        /// <summary>
        /// No-op hook; subclasses supply their own status handling.
        /// </summary>
        protected virtual void ToggleStatus(string status)
        {
        }

        /// <summary>
        /// No-op hook; subclasses rebuild their visible list here.
        /// </summary>
        public virtual void ApplyFilter()
        {
        }

        /// <summary>
        /// Both collections are replaced rather than refilled. Units are derived only after
        /// buildings are loaded.
        /// </summary>
        protected async Task LoadFilterData()
        {
            Buildings = new ObservableCollection<BuildingModel>(await DataAccessService.GetBuildings().Load());
            Tenants = new ObservableCollection<TenantModel>(await DataAccessService.GetTenants().Load());
            RefreshUnits();
        }

        /// <summary>
        /// Offers the units of the selected buildings, or of every building when none is selected.
        /// Units that drop out of the offer are deselected first, so hidden units cannot keep
        /// restricting MatchesFilter. For example, with buildings A (units 1, 2) and B (unit 3),
        /// selecting A offers units 1 and 2 and deselects unit 3.
        /// </summary>
        void RefreshUnits()
        {
            var chosen = Buildings.Where(b => b.IsSelected).ToList();
            var offered = (chosen.Count > 0 ? chosen : Buildings.ToList()).SelectMany(b => b.Units).ToList();
            foreach (var unit in Units.Except(offered))
                unit.IsSelected = false;
            Units = new ObservableCollection<UnitModel>(offered);
            RaisePropertyChanged(nameof(SelectedBuildingsString));
            RaisePropertyChanged(nameof(SelectedUnitString));
        }

        /// <summary>
        /// An empty selection or a null bound lets that criterion pass. Once a date range is set, a
        /// record with no date fails. Once either amount bound is set, a null amount fails, because
        /// lifted comparisons with null are false. Both bounds are inclusive: with 100 to 500, an
        /// amount of 500 passes and 50 fails.
        /// </summary>
        protected bool MatchesFilter(int buildingId, int unitId, int tenantId, DateTime? date, double? amount, params string[] keywordFields)
        {
            var buildings = Buildings.Where(b => b.IsSelected).Select(b => b.BuildingId).ToList();
            var units = Units.Where(u => u.IsSelected).Select(u => u.UnitId).ToList();
            var tenants = Tenants.Where(t => t.IsSelected).Select(t => t.TenantID).ToList();
            return (buildings.Count == 0 || buildings.Contains(buildingId))
                && (units.Count == 0 || units.Contains(unitId))
                && (tenants.Count == 0 || tenants.Contains(tenantId))
                && (SelectedDateRange == null || date.HasValue && SelectedDateRange.Contains(date.Value))
                && (FilterAmountFrom == null || amount >= FilterAmountFrom)
                && (FilterAmountTo == null || amount <= FilterAmountTo)
                && MatchesKeywords(keywordFields);
        }

        /// <summary>
        /// Splits only on spaces. Every word must appear, ignoring case, in at least one non-null
        /// field, and different words may match different fields: "main 4b" matches an address "12
        /// Main St" together with a unit "4B".
        /// </summary>
        protected bool MatchesKeywords(params string[] fields)
            => string.IsNullOrWhiteSpace(FilterKeywords) || FilterKeywords.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .All(word => fields.Any(f => f != null && f.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0));

        /// <summary>
        /// The none argument lets callers show something other than "All" for an empty list.
        /// </summary>
        internal static string Names(IEnumerable<string> names, string none = AllWord)
        {
            var list = names.ToList();
            return list.Count == 0 ? none : string.Join(", ", list);
        }

        /// <summary>
        /// Reuses the converter so amounts read as US currency, such as "$1,234.50".
        /// </summary>
        protected static string Money(double value) => (string)new DoubleToCurrencyString().Convert(value, null, null, null);

        /// <summary>
        /// The dollar sign is trimmed by hand because the invariant culture's currency symbol is
        /// not "$". NumberStyles.Any still accepts "1,000" as 1000. Unparsable text gives null,
        /// leaving that bound open.
        /// </summary>
        static double? ParseAmount(string text) => double.TryParse(text.TrimStart('$'), NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? value : (double?)null;
    }
}
