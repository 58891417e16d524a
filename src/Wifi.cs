/*
 * On finds the wireless adapter by a stored name prefix and powers it up, while Off powers the
 * same adapter down. Both build the device name from a registry subkey and swallow every
 * exception. Connect dials the configured server on TCP port 2924 with up to one attempt per
 * second. Disconnect closes the shared socket and leaves the card powered only when the WiFi
 * setting is on. Two helpers start lowest-priority threads: one runs a single silent probe, and
 * the other closes the shared socket after the configured number of seconds.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using OpenNETCF.Net.NetworkInformation;
using OpenNETCF.Net;
using System.Data.SQLite;

namespace CyvoNo
{
    /// <summary>
    /// Handles wireless card power through coredll device-power calls and the single TCP socket to
    /// the ordering server. The socket is shared as a static and is replaced on every Connect but
    /// a test-only one, which uses its own.
    /// </summary>
    class Wifi
    {
        /// <summary>
        /// Counted in seconds. Only ControlReceive reads it, because Connect's parameter of the
        /// same name hides it. It defaults to 30.
        /// </summary>
        private static int timeout = 30;
        private static Socket socket1;

        private enum PowerState
        {
            PwrDeviceUnspecified = -1, // device is unspecified or does not have a power state (such as a bus device or button) associated with it
            D0 = 0, // full On: full power, full functionality
            D1, // low power On: fully functional at low power/performance
            D2, // standby: partially powered with automatic wake
            D3, // sleep: partially powered with device initiated wake
            D4, // off: unpowered
            PwrDeviceMaximum // maximum power state enumerator
        }

        [DllImport("coredll")]
        private static extern int SetDevicePower(string pvDevice, int Flags, PowerState state);

        [DllImport("coredll")]
        private static extern int DevicePowerNotify(string name, PowerState state, int flags);

        [DllImport("coredll")]
        private static extern int GetDevicePower(string pvDevice, int Flags, PowerState state2);

        public static bool IsConnected()
        {
            // Throws NullReferenceException until a non-test Connect has set socket1.
            return socket1.Connected;
        }

        /// <summary>
        /// Returns the first subkey name under the Suspend power-state key, which On and Off put in
        /// front of the adapter name to form the device name. A missing key or an empty subkey list
        /// throws, and On and Off catch that.
        /// </summary>
        static string getKey()
        {
            RegistryKey rg = Registry.LocalMachine;
            RegistryKey root = rg.OpenSubKey("System\\CurrentControlSet\\Control\\Power\\State\\Suspend");
            string[] a = root.GetSubKeyNames();
            root.Close();
            return a[0];
        }

        public static void On()
        {
            try
            {
                //włączenie modułu
                glob.ac = Networking.GetAdapters();
                foreach (Adapter ad in glob.ac)
                {
                    // When no card name is stored, the first wireless adapter seen supplies its
                    // first four characters, so the next check matches that same adapter.
                    if (KonfiguracjaPolaczen.GetKartaWiFi() == "" && ad.IsWireless)
                    {
                        KonfiguracjaPolaczen.SetKartaWiFi(ad.Name.Substring(0, 4));
                    }
                    if (KonfiguracjaPolaczen.GetKartaWiFi() != "" && ad.Name.IndexOf(KonfiguracjaPolaczen.GetKartaWiFi()) >= 0)
                    {
                        // Only the first matching adapter is kept in glob.ada and powered up; the
                        // loop stops there.
                        glob.ada = ad;
                        DevicePowerNotify(getKey() + @"\" + glob.ada.Name, PowerState.D0, 1);
                        SetDevicePower(getKey() + @"\" + glob.ada.Name, 1, PowerState.D0);
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        public static void Off()
        {
            try
            {
                glob.ac = Networking.GetAdapters();
                foreach (Adapter ad in glob.ac)
                {
                    if (KonfiguracjaPolaczen.GetKartaWiFi() != "" && ad.Name.IndexOf(KonfiguracjaPolaczen.GetKartaWiFi()) >= 0)
                    {
                        DevicePowerNotify(getKey() + @"\" + ad.Name, PowerState.PwrDeviceMaximum, 1);
                        SetDevicePower(getKey() + @"\" + ad.Name, 1, PowerState.D4);
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        public static Socket GetSocket()
        {
            return socket1;
        }

        private static void SilentConnect()
        {
            // Makes a single attempt with no power-on first, on a test-only socket that is closed
            // at the end. A failure other than a timeout powers the card on.
            Connect(0, true, true);
        }

        public static void Connect(int timeout, bool silent, bool test_only)
        {
            bool bWarningShown = false;
            // A malformed server address throws FormatException here, outside the try and before
            // any socket exists.
            IPAddress address = IPAddress.Parse(KonfiguracjaPolaczen.GetSerwerMobile());
            IPEndPoint endPoint1 = new IPEndPoint(address, 2924);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // A non-test call replaces the shared socket and closes the old one first. A test-only
            // call keeps its socket local and closes it at the end.
            if (!test_only)
            {
                if (socket1 != null)
                    socket1.Close();
                socket1 = socket;
            }
            
            if (!silent)
                On();

            try
            {
                // Attempts run for i from 0 to timeout inclusive, so timeout 3 allows up to four
                // attempts with one-second sleeps between them. Setting i to timeout ends the loop
                // after the current pass, and no sleep follows.
                for (int i = 0; i <= timeout; i++)
                {
                    try
                    {
                        socket.Connect(endPoint1);
                        i = timeout;
                    }
                    catch (SocketException ex)
                    {
                        // On a timeout the card is switched off and retrying stops.
                        if (ex.ErrorCode == (int)SocketError.TimedOut)
                        {
                            Off();
                            if (!silent)
                            {
                                bWarningShown = true;
                                Mess.DoWarning("Błąd połączenia z serwerem ! Sprawdź w czy adres IP dla Mobileserv jest prawidłowy i spróbuj jeszcze raz !");
                            }
                            i = timeout;
                        }
                        else if (ex.ErrorCode == (int)SocketError.IsConnected)
                        {
                            i = timeout;
                        }
                        else if (i == timeout)
                        {
                            if (!silent)
                            {
                                Off();
                                bWarningShown = true;
                                Mess.DoWarning("Błąd połączenia z serwerem ! Sprawdź czy na serwerze został włączony Mobileserv i spróbuj jeszcze raz !");
                            }
                            else
                                On(); //open wifi for real connection                        
                        }
                    }
                    if (i < timeout)
                        Thread.Sleep(1000);
                }
            }
            catch (System.Exception ex)
            {
            }

            if (test_only)
            {
                socket.Close();
                return;
            }

            // bWarningShown stops a second warning when a more specific one was already shown.
            if (!socket.Connected)
                if (!silent)
                    if (!bWarningShown)
                        Mess.DoWarning("Błąd połączenia z serwerem !");
        }

        public static void Disconnect()
        {
            if (!(socket1 == null))
            {
                // The socket is closed only when connected, and the shared reference is kept.
                if (socket1.Connected)
                    socket1.Close();
            }
            if (!Konfiguracja.GetWifiOn())
                Off();
        }

        public static void ConnectInSecondThread()
        {
            ThreadStart threadStarter = new ThreadStart(SilentConnect);
            Thread myThread = new Thread(threadStarter);
            myThread.Priority = ThreadPriority.Lowest;
            // Returns at once, and the caller is not told the result of the probe.
            myThread.Start();
        }

        public static Thread EnableControlReceive()
        {
            ThreadStart threadStarter = new ThreadStart(ControlReceive);
            Thread myThread = new Thread(threadStarter);
            myThread.Priority = ThreadPriority.Lowest;
            myThread.Start();

            return myThread;
        }

        private static void ControlReceive()
        {
            // The bound is computed once: the default 30 gives 300 sleeps of 100 ms, about 30
            // seconds, and a later SetTimeout does not change a thread already running. After that
            // the shared socket is closed whatever its state.
            for (int i = timeout * 10; i > 0; i--)
                Thread.Sleep(100);
            socket1.Close();
        }

        public static void SetTimeout(int fTimeout)
        {
            timeout = fTimeout;
        }
    }
}
