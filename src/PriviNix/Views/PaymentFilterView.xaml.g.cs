using Xamarin.Forms;

namespace PriviNix.Views
{
    public partial class PaymentFilterView : ContentView
    {
        private PaymentFilterView ThisPage;

        private class lt
        {
            public PaymentFilterView root;
            public object[] parentValues;

            public object LoadDataTemplate() => root.CreateBuildingItemTemplate().CreateContent();
        }

        private class lu
        {
            public PaymentFilterView root;
            public object[] parentValues;

            public object LoadDataTemplate() => root.CreateUnitItemTemplate().CreateContent();
        }

        private class lv
        {
            public PaymentFilterView root;
            public object[] parentValues;

            public object LoadDataTemplate() => root.CreateTenantCell();
        }
    }
}
