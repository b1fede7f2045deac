using DirectShowLib;

namespace ElveTec.DXLib
{
    /// <summary>
    /// 既存の <see cref="DXLibAudioRenderer"/> に対する内部メソッド用ヘルパークラスです。
    /// </summary>
    public static class DXLibAudioRendererHelper
    {
        public static DsDevice GetDevice(DXLibAudioRenderer Renderer)
        { return Renderer.Device; }
    }
}
