using System;
using System.Collections.Generic;

namespace ElveTec.DXLib
{
    /// <summary>
    /// DXLib 用オーディオレンダラが共通して持つメンバの型を表します。
    /// </summary>
    public interface IDXLibAudioRenderer
    {
        /// <summary>
        /// オーディオフェードが完了したとき、あるいは途中終了した時に送られるイベントです。
        /// </summary>
        event EventHandler AudioFadeComplete;

        /// <summary>
        /// 現在の音量を取得あるいは設定します。設定する値は 0.0 - 1.0 の範囲で指定します。
        /// </summary>
        float Volume { get; set; }

        /// <summary>
        /// 第 1 引数の音量になるように、オーディオを徐々に変化させます。
        /// </summary>
        /// <param name="Target">音量。0.0 - 1.0 の範囲で指定します。</param>
        void AudioFade(float Target);

        /// <summary>
        /// 複数の音量変化パターンからランダムで選択して、第 1 引数の音量になるように、オーディオを徐々に変化させます。
        /// </summary>
        /// <param name="Target">音量。0.0 - 1.0 の範囲で指定します。</param>
        /// <param name="FadeData">フェードパターンのコレクション。</param>
        void AudioFade(float Target, IEnumerable<DXLibFadeData> FadeData);

        /// <summary>
        /// 現在の音量が第 1 引数の音量になるまで、オーディオを徐々に変化させます。
        /// </summary>
        /// <param name="Target">音量。0.0 - 1.0 の範囲で指定します。</param>
        void AudioFadeSync(float Target);

        /// <summary>
        /// 複数の音量変化パターンからランダムで選択して、現在の音量が第 1 引数の音量になるまで、オーディオを徐々に変化させます。
        /// </summary>
        /// <param name="Target">音量。0.0 - 1.0 の範囲で指定します。</param>
        /// <param name="FadeData">フェードパターンのコレクション。</param>
        void AudioFadeSync(float Target, IEnumerable<DXLibFadeData> FadeData);

        /// <summary>
        /// 現在のオーディオフェード処理を中断します。
        /// </summary>
        void TerminateAudioFade();
    }
}
