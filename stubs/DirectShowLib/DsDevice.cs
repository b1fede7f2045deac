// Stand-in for DirectShowLib's DsDevice (see DsTypes.cs). These machines have no sound or capture devices: the
// devices of a category are the names in an environment variable, separated by ';' (DSHOW_AUDIO_RENDERERS for
// audio renderers, DSHOW_VIDEO_INPUTS for video inputs), and none when it is unset.
using System;
using System.Collections.Generic;

namespace DirectShowLib
{
    public class DsDevice : IDisposable
    {
        private string _Name;
        private object _Mon;

        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// The device's moniker, which IFilterGraph2.AddSourceFilterForMoniker takes.
        /// </summary>
        public object Mon
        {
            get { return _Mon; }
        }

        private DsDevice(string Name, Guid Category)
        {
            _Name = Name;
            _Mon = new DeviceMoniker(Name, Category);
        }

        public static DsDevice[] GetDevicesOfCat(Guid FilterCategory)
        {
            string Variable = FilterCategory == DirectShowLib.FilterCategory.AudioRendererCategory ? "DSHOW_AUDIO_RENDERERS"
                : FilterCategory == DirectShowLib.FilterCategory.VideoInputDevice ? "DSHOW_VIDEO_INPUTS" : null;
            List<DsDevice> Devices = new List<DsDevice>();
            string Names = Variable == null ? null : Environment.GetEnvironmentVariable(Variable);
            if (!string.IsNullOrEmpty(Names))
            {
                foreach (string Name in Names.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    Devices.Add(new DsDevice(Name, FilterCategory));
            }
            return Devices.ToArray();
        }

        public void Dispose()
        {
            _Mon = null;
        }
    }

    internal sealed class DeviceMoniker
    {
        public readonly string Name;
        public readonly Guid Category;

        public DeviceMoniker(string Name, Guid Category)
        {
            this.Name = Name;
            this.Category = Category;
        }
    }
}
