using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace WP7_SwtorServerStatus
{
    public partial class ZoneDetailsPage : PhoneApplicationPage
    {
        private string m_selectedZone;

        // Constructor
        public ZoneDetailsPage()
        {
            InitializeComponent();

            // Set the data context of the page to the view model
            DataContext = App.ViewModel;
            this.Loaded += new RoutedEventHandler(ZoneDetailsPage_Loaded);
            m_selectedZone = "";
        }

        // When page is navigated to set data context to the servers of the selected zone
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The query value is the index into Zones chosen on the previous page.
            string selectedIndex = "";
            if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedIndex))
            {
                // int.Parse throws when the value is not a number.
                int zoneIndex = int.Parse(selectedIndex);
                // Zones and ZoneItems hold the same count after a load, so this bound also limits
                // the Zones lookup; an index past the end means the data is not loaded yet, or was
                // reloaded with fewer zones.
                if (zoneIndex < App.ViewModel.ZoneItems.Count)
                {
                    this.m_selectedZone = App.ViewModel.Zones[zoneIndex].LineOne;
                    PageTitle.Text = this.m_selectedZone;
                    // Both DataContext and ItemsSource point at the zone's collection, so the list
                    // binds to the servers rather than to the whole view model.
                    DataContext = App.ViewModel.ZoneItems[this.m_selectedZone];
                    this.MainListBox.ItemsSource = App.ViewModel.ZoneItems[this.m_selectedZone];
                }
                else
                {
                    ShowStatus("not connected");
                }
            }
        }

        // Handle selection changed on ListBox
        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If selected index is -1 (no selection) do nothing
            if (MainListBox.SelectedIndex == -1)
                return;

            // Navigate to the new page
            NavigationService.Navigate(new Uri("/DetailsPage.xaml?selectedItem=" + MainListBox.SelectedIndex + "&selectedZone=" + this.m_selectedZone, UriKind.Relative));

            // Reset selected index to -1 (no selection)
            MainListBox.SelectedIndex = -1;
        }
        async private void ZoneDetailsPage_Loaded(object sender, RoutedEventArgs e)
        {
            if( !App.ViewModel.IsDataLoaded )
            {
                ShowStatus("loading...");
                await App.ViewModel.LoadData();
                // A page navigated to before the data was loaded, as after reactivation, selects
                // its zone now.
                this.OnNavigatedTo(null);
            }

            HideStatus();
        }

        async private void RefreshButton_Click(object sender, EventArgs e)
        {
            ShowStatus("loading...");
            await App.ViewModel.LoadData();
            // The zone name is looked up again because a reload builds new collections, and the
            // zone may have disappeared, for example when the placeholder zone "not connected"
            // replaces the real ones.
            if (App.ViewModel.ZoneItems.ContainsKey(this.m_selectedZone))
            {
                this.DataContext = App.ViewModel.ZoneItems[this.m_selectedZone];
                this.MainListBox.ItemsSource = App.ViewModel.ZoneItems[this.m_selectedZone];
                HideStatus();
            }
            else
            {
                ShowStatus( "not connected" );
            }
        }

        private void ShowStatus(string text)
        {
            Status.Text = text;
            Status.Visibility = Visibility.Visible;
            MainListBox.Visibility = Visibility.Collapsed;
        }

        private void HideStatus()
        {
            Status.Visibility = Visibility.Collapsed;
            MainListBox.Visibility = Visibility.Visible;
        }
    }
}
