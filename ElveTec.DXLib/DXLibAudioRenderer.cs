/*
 * Pairs a renderer name with the DsDevice that DXLibRenderers.GetAudioRenderer returns for it;
 * both are fixed when the instance is created. The static Devices list comes from the same
 * DXLibRenderers class.
 */
using System.Collections.Generic;
using DirectShowLib;

namespace ElveTec.DXLib
{
    /// <summary>
    /// DXLib 用オーディオレンダラを表します。このクラスのインスタンスは不変です。
    /// </summary>
    public sealed class DXLibAudioRenderer
    {
        private string _Name;
        /// <summary>
        /// Whatever GetAudioRenderer returned for the name, kept unchanged.
        /// </summary>
        private DsDevice _Device;

        /// <summary>
        /// Internal, so only code in this assembly can reach the device itself.
        /// </summary>
        internal DsDevice Device
        {
            get { return _Device; }
        }

        /// <summary>
        /// 現在システムにインストールされている DXLib 用オーディオレンダラのデバイスの一覧を取得します。
        /// </summary>
        public static List<string> Devices
        {
            get { return DXLibRenderers.Devices; }
        }
        
        /// <summary>
        /// 指定された名称の DXLib 用オーディオレンダラの情報を表すインスタンスを初期化します。
        /// </summary>
        /// <param name="Name">オーディオレンダラの名称。</param>
        public DXLibAudioRenderer(string Name)
        {
            _Name = Name;

            _Device = DXLibRenderers.GetAudioRenderer(Name);
        }
    }
}
