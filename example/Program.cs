using System;
using System.Threading.Tasks;

namespace WP7_SwtorServerStatus
{
    /// <summary>
    /// Does what the phone pages ask of the view model: loads the status page, then lists each
    /// zone with its servers.
    /// </summary>
    class Program
    {
        static async Task Main()
        {
            MainViewModel viewModel = new MainViewModel();
            await viewModel.LoadData();
            foreach (ItemViewModel zone in viewModel.Zones)
            {
                Console.WriteLine(zone.LineOne);
                foreach (ItemViewModel server in viewModel.ZoneItems[zone.LineOne])
                {
                    Console.WriteLine(String.Format("  {0}: {1}", server.LineOne, server.LineTwo));
                    Console.WriteLine(server.LineThree);
                }
            }
        }
    }
}
