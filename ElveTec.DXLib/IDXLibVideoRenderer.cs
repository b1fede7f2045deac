using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ElveTec.DXLib
{
    /// <summary>
    /// DXLib 用ビデオレンダラが共通して持つメンバの型を表します。
    /// </summary>
    public interface IDXLibVideoRenderer
    {
        /// <summary>
        /// ビデオのフェードが完了したとき、あるいは途中終了した時に送られるイベントです。
        /// </summary>
        event EventHandler VideoFadeComplete;

        /// <summary>
        /// ビデオレンダラの出力先となるコントロールです（読み取り専用）。
        /// </summary>
        Control Container { get; }

        /// <summary>
        /// 動画ファイルにオーディオデータが含まれているかどうかを示す値を取得します。
        /// オーディオデータが含まれる場合は <c>true</c> になります。
        /// オーディオデータが含まれない場合は <c>false</c> になります。
        /// </summary>
        bool HasAudio { get; }

        /// <summary>
        /// video size must not modifies by video clipping or anything.
        /// </summary>
        Size VideoSize { get; }

        /// <summary>
        /// ビデオウィンドウの描画位置を調整します。
        /// </summary>
        Padding Padding { get; set; }

        /// <summary>
        /// ビデオの透過度を指定します。設定する値は 0.0 - 1.0 の範囲で指定します。
        /// </summary>
        float Alpha { get; set; }

        /// <summary>
        /// ビデオの描画する際にアスペクト比を保持するかどうかを示す値を取得あるいは設定します。
        /// </summary>
        bool PreserveAspect { get; set; }

        /// <summary>
        /// オーバーレイの画像を指定します。
        /// </summary>
        /// <param name="Overlay">オーバーレイに使う <see cref="Image"/>。</param>
        void SetOverlay(Image Overlay);

        /// <summary>
        /// 第 1 引数のアルファ値になるように、ビデオを徐々に変化させます。
        /// </summary>
        /// <param name="Target">目標アルファ値。</param>
        void VideoFade(float Target);

        /// <summary>
        /// 複数のアルファ値変化パターンからランダムで選択して、第 1 引数のアルファ値になるように、ビデオを徐々に変化させます。
        /// </summary>
        /// <param name="Target">目標アルファ値。</param>
        /// <param name="FadeData">フェードパターンのコレクション。</param>
        void VideoFade(float Target, IEnumerable<DXLibFadeData> FadeData);

        /// <summary>
        /// 現在のアルファ値が第 1 引数の値を達成するまで、ビデオを徐々に変化させます。
        /// </summary>
        /// <param name="Target">目標アルファ値。</param>
        void VideoFadeSync(float Target);

        /// <summary>
        /// 複数のアルファ値変化パターンからランダムで選択して、現在のアルファ値が第 1 引数のアルファ値を達成するまで、ビデオを徐々に変化させます。
        /// </summary>
        /// <param name="Target">目標アルファ値。</param>
        /// <param name="FadeData">フェードパターンのコレクション。</param>
        void VideoFadeSync(float Target, IEnumerable<DXLibFadeData> FadeData);

        /// <summary>
        /// 現在のビデオフェード処理を中断します。
        /// </summary>
        void TerminateVideoFade();
    }
}
