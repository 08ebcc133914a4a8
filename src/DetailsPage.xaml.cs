using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace WP7_SwtorServerStatus
{
    public partial class DetailsPage : PhoneApplicationPage
    {
        // Constructor
        public DetailsPage()
        {
            InitializeComponent();
        }

        // When page is navigated to set data context to the selected server of the selected zone
        async protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string selectedZone = "";
            string selectedIndex = "";
            if (NavigationContext.QueryString.TryGetValue("selectedZone", out selectedZone) &&
                NavigationContext.QueryString.TryGetValue("selectedItem", out selectedIndex))
            {
                // After reactivation the shared view model starts empty
                if (!App.ViewModel.IsDataLoaded)
                {
                    await App.ViewModel.LoadData();
                }

                DataContext = App.ViewModel.ZoneItems[selectedZone][int.Parse(selectedIndex)];
            }
        }
    }
}
