using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace WP7_SwtorServerStatus
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // Set the data context of the page to the view model
            DataContext = App.ViewModel;
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        // Handle selection changed on ListBox
        private void MainListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If selected index is -1 (no selection) do nothing
            if (MainListBox.SelectedIndex == -1)
                return;

            // Navigate to the servers of the chosen zone
            NavigationService.Navigate(new Uri("/ZoneDetailsPage.xaml?selectedItem=" + MainListBox.SelectedIndex, UriKind.Relative));

            // Reset selected index to -1 (no selection)
            MainListBox.SelectedIndex = -1;
        }

        async private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!App.ViewModel.IsDataLoaded)
            {
                Status.Visibility = Visibility.Visible;
                MainListBox.Visibility = Visibility.Collapsed;
                await App.ViewModel.LoadData();
            }

            Status.Visibility = Visibility.Collapsed;
            MainListBox.Visibility = Visibility.Visible;
        }
    }
}
