using LibUsbDotNet.DeviceNotify;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using evritra.mivenor.service.common.log;

namespace evritra.mivenor.service.framework.devicemgt.DeviceListener
{
    public class UsbListener
    {
        public static UsbListener Instance = new UsbListener();

        IDeviceNotifier notify = DeviceNotifier.OpenDeviceNotifier();

        private Dictionary<EventHandler<string>, EventHandler<DeviceNotifyEventArgs>> handlers = new Dictionary<EventHandler<string>, EventHandler<DeviceNotifyEventArgs>>();

        public event System.EventHandler<String> OnDeviceNotify
        {
            // Each caller's handler is kept in a map from its wrapper so the same wrapper can
            // later be detached; adding the same handler twice replaces the map entry while the
            // earlier wrapper stays attached.
            add
            {
                var h = ConvertHandler(value);
                handlers[value] = h;
                notify.OnDeviceNotify += h;
            }
            remove
            {
                // Removing a handler that was never added throws KeyNotFoundException.
                var h = handlers[value];
                notify.OnDeviceNotify -= h;
                handlers.Remove(value);
            }
        }

        private static EventHandler<DeviceNotifyEventArgs> ConvertHandler(EventHandler<String> handler)
        {
            return (sender, e) => NotifyHandler(sender, e, handler);
        }

        /// <summary>
        /// One count is shared by all handlers and is updated once per handler per event, so with
        /// two subscribers one arrival adds 2.
        /// </summary>
        private static long _deviceCount = 0l;

        private static void NotifyHandler(object sender, DeviceNotifyEventArgs e, EventHandler<String> handler)
        {
            string msg = e.ToString();
            // Six word characters take a hex vendor ID such as "0x18d1" from the lowered event
            // text. Entries not in _Vids are neither counted nor passed on.
            var regexVid = new Regex(@"(?<vid>vid)\s*:\s*(?<value>\w{6})");
            var vid = regexVid.Match(msg.ToLowerInvariant()).Groups["value"].Value;
            if (_Vids.Contains(vid))
            {
                if (e.EventType == EventType.DeviceArrival)
                {
                    Interlocked.Increment(ref _deviceCount);
                }
                if (e.EventType == EventType.DeviceRemoveComplete)
                {
                    // The count never drops below zero, so a removal without a matching arrival,
                    // for example a device plugged in before listening began, is ignored.
                    if (Interlocked.Read(ref _deviceCount) > 0l)
                        Interlocked.Decrement(ref _deviceCount);
                }
                LogHelper.LogInstance.Info(msg);
                handler(sender, msg);
            }
        }

        public static long DeviceCount
        {
            get { return UsbListener._deviceCount; }
        }

        private static List<string> _Vids = new List<string>()
        {
               @"0x0502",//Acer Inc.  
               @"0x0b05",//Asus Computer Inc  
               @"0x413c",//Dell Computer Corp  
               @"0x0489",//Foxconn / Hon Hai  
               @"0x04c5",//Fujitsu  
               @"0x04c5",//Fujitsu Siemens  
               @"0x091e",//Garmin International Inc  
               @"0x18d1",//Google Inc.  
               @"0x201e",//Haier( HuangShan)  
               @"0x109b",//Hisense  
               @"0x0bb4",//HTC(High Tech Computer Corp)  
               @"0x12d1",//Huawei  
               @"0x24e3",//K-Touch  
               @"0x2116",//KT Tech  
               @"0x0482",//Kyocera Corp.  
               @"0x17ef",//Evritra  
               @"0x1004",//LG Electronics, Inc.  
               @"0x22b8",//Motolora  
               @"0x0e8d",//MTK  
               @"0x0409",//NEC Corp  
               @"0x2080",//Nook  
               @"0x0955",//Nvidia Corp.  
               @"0x2257",//OTGV  
               @"0x10a9",//Pantech Co.Ltd  
               @"0x1d4d",//Pegatron Corporation  
               @"0x0471",//Phillips (Wang Hai)  
               @"0x04da",//Panasonic Corp.  
               @"0x05c6",//Qualcomm  
               @"0x1f53",//SK Telesys  
               @"0x04e8",//Samsung Electronics Co.,Ltd  
               @"0x04dd",//Sharp Corp.  
               @"0x054c",//Sony Corp.  
               @"0x0fce",//Sony Ericsson Mobile Communications  
               @"0x2340",//T&A Mobile Phones  
               @"0x0930",//Toshiba Corp.  
               @"0x19d2"//ZTE WCDMA Technologies MSM  
        };
    }
}
