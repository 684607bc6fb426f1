// Stand-in for the driver library of the USB key reader. It answers from the readers described
// in the text file named by KEYPILOT_READERS (see README.md), which it reads again on every call
// that asks a reader, so editing the file puts keys on, takes them off or unplugs readers.
using System;
using System.Collections.Generic;
using System.IO;

namespace KeyPilotCom
{
    public enum KP_RETURN
    {
        KP_ERROR_OK = 0,
        KP_ERROR_DEVICE_NOT_FOUND,
        KP_ERROR_NOT_CONNECTED,
        KP_ERROR_INVALID_PAGE,
        KP_ERROR_BUFFER_TOO_SMALL
    }

    public enum KP_LED_COLORS
    {
        KP_LED_RED
    }

    public struct KP_USB_DEV
    {
        public int deviceID;
        public String serialNumber;
        public String prName;
        public String description;

        public override String ToString()
        {
            return prName + " (" + serialNumber + ")";
        }
    }

    public struct KP_KEYDATA
    {
        public String command;
        public bool validData;
        public String keyID;
        public String famCode;
    }

    /// <summary>
    /// One line of the readers file:
    /// deviceID;serialNumber;name;description;firmware;keyID;famCode;pageSize;data
    /// </summary>
    internal class Reader
    {
        public KP_USB_DEV dev;
        public String firmware;
        public String keyID;
        public String famCode;
        public int pageSize;
        public Byte[] data;

        public bool HasKey { get { return keyID.Length > 0; } }

        public int NrOfPages { get { return HasKey && pageSize > 0 ? data.Length / pageSize : 0; } }

        public static Reader Parse(String line)
        {
            String[] f = line.Split(';');
            Reader r = new Reader();
            r.dev.deviceID = int.Parse(f[0].Trim());
            r.dev.serialNumber = f[1].Trim();
            r.dev.prName = f[2].Trim();
            r.dev.description = f[3].Trim();
            r.firmware = f[4].Trim();
            r.keyID = f[5].Trim();
            r.famCode = f[6].Trim();
            r.pageSize = f[7].Trim().Length > 0 ? int.Parse(f[7].Trim()) : 0;
            String hex = f[8].Replace(" ", "").Trim();
            r.data = new Byte[hex.Length / 2];
            for (int i = 0; i < r.data.Length; i++)
                r.data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return r;
        }
    }

    public static class KeyPilot
    {
        static KP_USB_DEV[] s_scanned = new KP_USB_DEV[0];
        static readonly HashSet<int> s_connected = new HashSet<int>();

        internal static List<Reader> ReadReaders()
        {
            List<Reader> readers = new List<Reader>();
            String file = Environment.GetEnvironmentVariable("KEYPILOT_READERS");
            if (String.IsNullOrEmpty(file) || !File.Exists(file))
                return readers;
            foreach (String line in File.ReadAllLines(file))
            {
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                    readers.Add(Reader.Parse(line));
            }
            return readers;
        }

        internal static Reader FindReader(int deviceID_)
        {
            return ReadReaders().Find(r => r.dev.deviceID == deviceID_);
        }

        /// <summary>
        /// The reader, when it is connected and still attached; else null and the error in ret_.
        /// </summary>
        internal static Reader ConnectedReader(int deviceID_, out KP_RETURN ret_)
        {
            lock (s_connected)
            {
                if (!s_connected.Contains(deviceID_))
                {
                    ret_ = KP_RETURN.KP_ERROR_NOT_CONNECTED;
                    return null;
                }
            }
            Reader r = FindReader(deviceID_);
            ret_ = r == null ? KP_RETURN.KP_ERROR_DEVICE_NOT_FOUND : KP_RETURN.KP_ERROR_OK;
            return r;
        }

        public static KP_RETURN kpUSBGetLibraryVersion(out String version_)
        {
            version_ = typeof(KeyPilot).Assembly.GetName().Version.ToString();
            return KP_RETURN.KP_ERROR_OK;
        }

        public static KP_RETURN kpUSBGetLibraryPath(out String path_)
        {
            path_ = typeof(KeyPilot).Assembly.Location;
            return KP_RETURN.KP_ERROR_OK;
        }

        public static KP_RETURN kpUSBScanDevices()
        {
            s_scanned = ReadReaders().ConvertAll(r => r.dev).ToArray();
            return KP_RETURN.KP_ERROR_OK;
        }

        public static int kpUSBGetNumberOfDevices()
        {
            return s_scanned.Length;
        }

        public static KP_RETURN kpUSBGetDeviceList(KP_USB_DEV[] list_, int count_)
        {
            if (count_ > s_scanned.Length || count_ > list_.Length)
                return KP_RETURN.KP_ERROR_BUFFER_TOO_SMALL;
            Array.Copy(s_scanned, list_, count_);
            return KP_RETURN.KP_ERROR_OK;
        }

        public static KP_RETURN kpUSBGetDevice(int deviceID_, ref KP_USB_DEV dev_)
        {
            foreach (KP_USB_DEV dev in s_scanned)
            {
                if (dev.deviceID == deviceID_)
                {
                    dev_ = dev;
                    return KP_RETURN.KP_ERROR_OK;
                }
            }
            return KP_RETURN.KP_ERROR_DEVICE_NOT_FOUND;
        }

        public static KP_RETURN kpUSBConnectToDevice(int deviceID_)
        {
            if (FindReader(deviceID_) == null)
                return KP_RETURN.KP_ERROR_DEVICE_NOT_FOUND;
            lock (s_connected)
                s_connected.Add(deviceID_);
            return KP_RETURN.KP_ERROR_OK;
        }

        public static KP_RETURN kpUSBDisconnectFromDevice(int deviceID_)
        {
            lock (s_connected)
                return s_connected.Remove(deviceID_) ? KP_RETURN.KP_ERROR_OK : KP_RETURN.KP_ERROR_NOT_CONNECTED;
        }

        public static KP_RETURN kpUSBGetFirmwareVersion(int deviceID_, out String firmware_)
        {
            KP_RETURN ret;
            Reader r = ConnectedReader(deviceID_, out ret);
            firmware_ = r == null ? null : r.firmware;
            return ret;
        }

        public static KP_RETURN kpUSBGetKeyID(int deviceID_, ref KP_KEYDATA keyData_)
        {
            KP_RETURN ret;
            Reader r = ConnectedReader(deviceID_, out ret);
            if (r != null)
                keyData_ = KeyData(r, "KEY_PRESENT");
            return ret;
        }

        internal static KP_KEYDATA KeyData(Reader r_, String command_)
        {
            KP_KEYDATA data = new KP_KEYDATA();
            data.command = command_;
            data.validData = r_ != null && r_.HasKey;
            if (data.validData)
            {
                data.keyID = r_.keyID;
                data.famCode = r_.famCode;
            }
            return data;
        }

        public static int kpUSBGetNrOfPages(int deviceID_)
        {
            KP_RETURN ret;
            Reader r = ConnectedReader(deviceID_, out ret);
            return r == null ? -1 : r.NrOfPages;
        }

        public static int kpUSBGetKeyPageSize(int deviceID_)
        {
            KP_RETURN ret;
            Reader r = ConnectedReader(deviceID_, out ret);
            if (r == null)
                return -1;
            return r.HasKey ? r.pageSize : 0;
        }

        public static KP_RETURN kpUSBReadPageFromKey(int deviceID_, int page_, Byte[] buffer_, int length_)
        {
            KP_RETURN ret;
            Reader r = ConnectedReader(deviceID_, out ret);
            if (r == null)
                return ret;
            if (page_ < 0 || page_ >= r.NrOfPages)
                return KP_RETURN.KP_ERROR_INVALID_PAGE;
            if (length_ < r.pageSize || buffer_.Length < r.pageSize)
                return KP_RETURN.KP_ERROR_BUFFER_TOO_SMALL;
            Array.Copy(r.data, page_ * r.pageSize, buffer_, 0, r.pageSize);
            return KP_RETURN.KP_ERROR_OK;
        }

        public static KP_RETURN kpUSBSetLED(int deviceID_, KP_LED_COLORS color_)
        {
            KP_RETURN ret;
            Reader r = ConnectedReader(deviceID_, out ret);
            if (r != null)
                Console.Error.WriteLine("LED " + r.dev.serialNumber + ": " + color_);
            return ret;
        }
    }
}
