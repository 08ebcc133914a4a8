using System.Windows;
using Microsoft.Phone.Controls;

namespace WP7_SwtorServerStatus
{
    public partial class App : Application
    {
        private static MainViewModel viewModel = null;

        /// <summary>
        /// The one view model that all pages share, created on first use.
        /// </summary>
        public static MainViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                {
                    viewModel = new MainViewModel();
                }

                return viewModel;
            }
        }

        // Constructor
        public App()
        {
            InitializeComponent();

            // The frame opens the start page named by the manifest's default task
            this.RootVisual = new PhoneApplicationFrame();
        }
    }
}
