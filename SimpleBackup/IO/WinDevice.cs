/*
 * Lists every Win32_PnPEntity, because the query has no filter. Six properties of each entity are
 * written to the console, with DeviceID shown twice, and the same properties are then copied into
 * DeviceInfo objects.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace SimpleBackup.IO
{
    public class WinDevice
    {
        public class WinDevices
        {
            public static List<DeviceInfo> GetUSBDevices()
            {
                var deviceList = new List<DeviceInfo>();

                ManagementObjectCollection managementObjectCollection;

                // The searcher is disposed right after Get. The collection it returned is kept and
                // read by both loops below.
                using (var searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity"))
                {
                    managementObjectCollection = searcher.Get();
                }

                // The first pass writes DeviceID on its own line, then the other values each
                // indented by a tab, ending with DeviceID again.
                foreach (var managementBaseObject in managementObjectCollection)
                {
                    Console.WriteLine(managementBaseObject.GetPropertyValue("DeviceID"));
                    Console.WriteLine("\t" + managementBaseObject.GetPropertyValue("PNPDeviceID"));
                    Console.WriteLine("\t" + managementBaseObject.GetPropertyValue("Description"));
                    Console.WriteLine("\t" + managementBaseObject.GetPropertyValue("Name"));
                    Console.WriteLine("\t" + managementBaseObject.GetPropertyValue("Caption"));
                    Console.WriteLine("\t" + managementBaseObject.GetPropertyValue("Service"));
                    Console.WriteLine("\t" + managementBaseObject.GetPropertyValue("DeviceID"));
                }

                // The second pass builds the returned list. Each string cast yields null for a
                // property that has no value.
                foreach (var managementBaseObject in managementObjectCollection)
                {
                    var deviceInfo = new DeviceInfo
                    {
                        DeviceID = (string)managementBaseObject.GetPropertyValue("DeviceID"),
                        PNPDeviceID = (string)managementBaseObject.GetPropertyValue("PNPDeviceID"),
                        Description = (string)managementBaseObject.GetPropertyValue("Description"),
                        Name = (string)managementBaseObject.GetPropertyValue("Name"),
                        Caption = (string)managementBaseObject.GetPropertyValue("Caption"),
                        Service = (string)managementBaseObject.GetPropertyValue("Service"),
                    };

                    deviceList.Add(deviceInfo);
                }

                // The collection is disposed only after both passes have read it.
                managementObjectCollection.Dispose();

                return deviceList;
            }

            /// <summary>
            /// Plain holder for the six Win32_PnPEntity properties copied by GetUSBDevices.
            /// </summary>
            public class DeviceInfo
            {
                public string Name { get; set; }

                public string DeviceID { get; set; }

                public string PNPDeviceID { get; set; }

                public string Description { get; set; }

                public string Caption { get; set; }

                public string Service { get; set; }
            }
        }
    }
}
