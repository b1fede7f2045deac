/*
 * Lists DirectShow audio renderer devices once, on first use of either Devices or
 * GetAudioRenderer, and caches the result for the life of the process. Default WaveOut, Default
 * DirectSound and "DirectSound:" entries are disposed and dropped. Each kept device gets a unique
 * display name that maps back to its device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShowLib;

namespace ElveTec.DXLib
{
  static class DXLibRenderers
  {
    private static List<DsDevice> _Renderers = null;
    private static List<string> _RendererNames = null;
    private static Dictionary<string, DsDevice> _Lookup = null;

    public static List<string> Devices
    {
      get
      {
        if (_Renderers == null)
        {
          BuildDeviceList();
        }
        return _RendererNames;
      }
    }

    private static void BuildDeviceList()
    {
      DsDevice[] Renderers = DsDevice.GetDevicesOfCat(FilterCategory.AudioRendererCategory);
      _Renderers = new List<DsDevice>();
      _RendererNames = new List<string>();
      _Lookup = new Dictionary<string, DsDevice>();

      foreach (DsDevice Renderer in Renderers)
      {
        // Filtered entries are disposed here because no list keeps a reference to them.
        if (Renderer.Name == "Default WaveOut Device" || Renderer.Name == "Default DirectSound Device" || Renderer.Name.StartsWith("DirectSound:"))
        {
          Renderer.Dispose();
        }
        else
        {
          _Renderers.Add(Renderer);
        }
      }
      // Names are assigned in enumeration order, so the first device with a given name keeps the
      // plain name.
      _Renderers.ForEach(R => AddName(R.Name, R));
    }

    private static void AddName(string Name, DsDevice Device)
    {
      // A duplicate with a trailing digit gets that digit increased, and any other duplicate gets
      // " 1". For example, a second "Speakers" becomes "Speakers 1" and a third becomes "Speakers
      // 2". The call recurses until the name is free.
      if (_RendererNames.Contains(Name))
      {
        string Number = Name.Substring(Name.Length - 1, 1);
        if (char.IsDigit(Number, 0))
        {
          double Value = char.GetNumericValue(Number, 0);
          Name = string.Format("{0}{1}", Name.Substring(0, Name.Length - 1), Value + 1);
        }
        else
        {
          Name = Name + " 1";
        }
        AddName(Name, Device);
      }
      else
      {
        _RendererNames.Add(Name);
        _Lookup.Add(Name, Device);
      }
    }

    public static DsDevice GetAudioRenderer(string Name)
    {
      if (_Renderers == null)
      {
        BuildDeviceList();
      }
      // A null or empty name returns null, but only after the cache has been built.
      if (string.IsNullOrEmpty(Name))
      {
        return null;
      }
      if (_Lookup.ContainsKey(Name))
      {
        return _Lookup[Name];
      }
      return null;
    }

    private static string DsDeviceToString(DsDevice Device)
    {
      return Device.Name;
    }
  }
}
