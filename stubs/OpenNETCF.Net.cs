// Stand-in for the OpenNETCF.Net library of the handheld, which no package registry serves. It
// holds only what Wifi.cs and glob.cs call: the list of network adapters, each with its name and
// whether it is wireless, read from this machine's real network interfaces.
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace OpenNETCF.Net.NetworkInformation
{
}

namespace OpenNETCF.Net
{
    public class Adapter
    {
        private NetworkInterface Interface;

        public Adapter(NetworkInterface fInterface)
        {
            Interface = fInterface;
        }

        public string Name
        {
            get { return Interface.Name; }
        }

        public bool IsWireless
        {
            get { return Interface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211; }
        }
    }

    public class AdapterCollection : List<Adapter>
    {
    }

    public class Networking
    {
        public static AdapterCollection GetAdapters()
        {
            AdapterCollection ac = new AdapterCollection();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                ac.Add(new Adapter(ni));
            }
            return ac;
        }
    }
}
