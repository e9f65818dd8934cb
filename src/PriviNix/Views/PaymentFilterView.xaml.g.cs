using Xamarin.Forms;

namespace PriviNix.Views
{
    public partial class PaymentFilterView : ContentView
    {
        private PaymentFilterView ThisPage;

        private class BuildingItemLoader
        {
            public PaymentFilterView root;
            public object[] parentValues;

            public object LoadDataTemplate() => root.CreateBuildingItemTemplate().CreateContent();
        }

        private class UnitItemLoader
        {
            public PaymentFilterView root;
            public object[] parentValues;

            public object LoadDataTemplate() => root.CreateUnitItemTemplate().CreateContent();
        }

        private class TenantItemLoader
        {
            public PaymentFilterView root;
            public object[] parentValues;

            public object LoadDataTemplate() => root.CreateTenantCell();
        }
    }
}
