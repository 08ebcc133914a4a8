// Stand-in for the Windows Phone SDK's network information API (a device), so that the view model
// builds and runs off the phone. Not the SDK's code.

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        None,
        Ethernet
    }

    public static class NetworkInterface
    {
        private static NetworkInterfaceType? setType;

        /// <summary>
        /// None when this machine has no network up, Ethernet otherwise, unless a test set a value.
        /// </summary>
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get
            {
                if (setType.HasValue)
                {
                    return setType.Value;
                }

                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkInterfaceType.Ethernet : NetworkInterfaceType.None;
            }
            set
            {
                setType = value;
            }
        }
    }
}
