using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli
{
    /// <summary>
    /// Provides access to device information.
    /// </summary>
    public sealed class BMxDevInfo
    {
        /// <summary>
        /// UDN value of the uPnP device.
        /// </summary>
        private Guid m_udn;

        /// <summary>
        /// Whether the terminal function of uPnP device is DMS.
        /// </summary>
        private bool m_is_dms;

        /// <summary>
        /// Whether the terminal function of uPnP device is DMR.
        /// </summary>
        private bool m_is_dmr;

        /// <summary>
        /// The friendlyName string of the uPnP device.
        /// </summary>
        private string m_name;

        /// <summary>
        /// The manufacturer string of the uPnP device.
        /// </summary>
        private string m_manufacturer;

        /// <summary>
        /// The modelName string of the uPnP device.
        /// </summary>
        private string m_model;

        /// <summary>
        /// The serialNumber string of the uPnP device.
        /// </summary>
        private string m_serial_number;

        /// <summary>
        /// The manufacturerID string of the uPnP device.
        /// </summary>
        private string m_port_number;

        /// <summary>
        /// Enumeration type about the hardware connection of the local device.
        /// </summary>
        private AdapterType m_adapter_type;

        /// <summary>
        /// The IP address of hardware connected with local device.
        /// </summary>
        private IPAddress m_ip;

        /// <summary>
        /// The MAC address of hardware connected with local device.
        /// </summary>
        private PhysicalAddress m_mac;

        /// <summary>
        /// Leaves every field at its default: empty Guid, both role flags false, null strings and
        /// addresses.
        /// </summary>
        public BMxDevInfo()
        {
        }

        /// <summary>
        /// Copies everything out of the native struct at once, so the native memory can be freed
        /// after this returns.
        /// </summary>
        internal unsafe BMxDevInfo(dmx_device_info_t* dmxDevInfo)
        {
            // A null pointer is refused up front, before any field of it is read.
            if (dmxDevInfo == null)
            {
                throw new InvalidOperationException("dmxDevInfo is null.");
            }

            Encoding encoding = Encoding.UTF8;
            // The first 16 bytes of the struct are read as the UDN; this assumes the UDN is its
            // first member.
            byte[] udnBytes = new byte[16];
            Marshal.Copy((IntPtr)dmxDevInfo, udnBytes, 0, udnBytes.Length);
            // Guid(byte[]) reads the first three groups little-endian, so the bytes are not laid
            // out in textual order.
            m_udn = new Guid(udnBytes);

            // The type is a bit mask: bit 0 means server (DMS), bit 1 means renderer (DMR); a
            // device can have both.
            uint typeMask = dmxDevInfo->type;

            m_is_dms = (typeMask & 1) != 0;
            // Example: mask 3 sets both IsDMS and IsDMR; mask 2 sets only IsDMR.
            m_is_dmr = ((typeMask >> 1) & 1) != 0;
            m_name = NativeString.ToManagedString(dmxDevInfo->friendly_name, encoding);
            m_manufacturer = NativeString.ToManagedString(dmxDevInfo->manufacturer, encoding);
            m_model = NativeString.ToManagedString(dmxDevInfo->model_name, encoding);
            m_serial_number = NativeString.ToManagedString(dmxDevInfo->serial_number, encoding);
            // The native manufacturer_id is what is stored as the port number.
            m_port_number = NativeString.ToManagedString(dmxDevInfo->manufacturer_id, encoding);

            // Adapter values that are not recognised become UNKNOWN rather than an error.
            switch (dmxDevInfo->a_adapter_type)
            {
                case dmx_network_adapter_type.ADAPTER_WIRELESS:
                    m_adapter_type = AdapterType.WIRELESS;
                    break;
                case dmx_network_adapter_type.ADAPTER_WIRED:
                    m_adapter_type = AdapterType.WIRED;
                    break;
                case dmx_network_adapter_type.ADAPTER_VIRTUAL:
                    m_adapter_type = AdapterType.VIRTUAL;
                    break;
                default:
                    m_adapter_type = AdapterType.UNKNOWN;
                    break;
            }

            uint ipv4;
            // Zero means no address, so Ipv4address stays null.
            ipv4 = dmxDevInfo->Ipv4address;
            if (ipv4 != 0)
            {
                // IPAddress(long) expects the bytes in network order, so the host-order value is
                // swapped first.
                uint address = (uint)IPAddress.HostToNetworkOrder((int)ipv4);
                m_ip = new IPAddress(address);
            }

            uint i;
            // Checks the six MAC bytes for one that is not zero.
            byte* macptr = dmxDevInfo->Mac;
            for (i = 0; i < 6; i++)
            {
                if (*(macptr + (int)i) != 0)
                    break;
            }

            // An all-zero MAC is taken as no address, and MacAddress stays null.
            if (i != 6)
            {
                byte[] macaddr = new byte[6];
                Marshal.Copy((IntPtr)macptr, macaddr, 0, 6);

                m_mac = new PhysicalAddress(macaddr);
            }
        }

        /// <summary>
        /// UDN value of the uPnP device.
        /// </summary>
        public Guid Udn
        {
            // Guid.Empty when built with the parameterless constructor.
            get { return m_udn; }
        }

        /// <summary>
        /// Whether the terminal function of uPnP device is DMS.
        /// </summary>
        public bool IsDMS
        {
            get { return m_is_dms; }
        }

        /// <summary>
        /// Whether the terminal function of uPnP device is DMR.
        /// </summary>
        public bool IsDMR
        {
            get { return m_is_dmr; }
        }

        /// <summary>
        /// The friendlyName string of the uPnP device.
        /// </summary>
        public string FriendlyName
        {
            get { return m_name; }
        }

        /// <summary>
        /// The manufacturer string of the uPnP device.
        /// </summary>
        public string Manufacturer
        {
            get { return m_manufacturer; }
        }

        /// <summary>
        /// The modelName string of the uPnP device.
        /// </summary>
        public string ModelName
        {
            get { return m_model; }
        }

        /// <summary>
        /// The serialNumber string of the uPnP device.
        /// </summary>
        public string SerialNumber
        {
            get { return m_serial_number; }
        }

        /// <summary>
        /// The manufacturerID string of the uPnP device.
        /// </summary>
        public string PortNumber
        {
            // Holds the native manufacturer ID, despite the property name.
            get { return m_port_number; }
        }

        /// <summary>
        /// Enumeration type about the hardware connection of the local device.
        /// </summary>
        public AdapterType AType
        {
            get { return m_adapter_type; }
        }

        /// <summary>
        /// The IP address of hardware connected with local device.
        /// </summary>
        public IPAddress Ipv4address
        {
            // Null when the native address was zero.
            get { return m_ip; }
        }

        /// <summary>
        /// The MAC address of hardware connected with local device.
        /// </summary>
        public PhysicalAddress MacAddress
        {
            // Null when all six native MAC bytes were zero.
            get { return m_mac; }
        }
    }
}
