namespace ElveTec.DXLib
{
    /// <summary>
    /// <see cref="IDXLibObject"/> インスタンスの状態を表す列挙体です。
    /// </summary>
    public enum DXLibObjectState
    {
        /// <summary>
        /// ファイルが停止状態になっている状態を表します。
        /// </summary>
        Stopped,
        /// <summary>
        /// ファイルが再生中の状態を表します。
        /// </summary>
        Playing,
        /// <summary>
        /// ファイルが一時停止状態の状態を表します。
        /// </summary>
        Paused,
        /// <summary>
        /// オブジェクトが役割を終えた状態、あるいは役割を終えつつある状態を表します。
        /// </summary>
        Disposed
    }
}
