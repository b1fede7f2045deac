using System;

namespace ElveTec.DXLib
{
    /// <summary>
    /// DXLib 用メディアレンダラが共通して持つメンバの型を表します。
    /// </summary>
    public interface IDXLibObject : IDisposable
    {
        /// <summary>
        /// 動画の再生が終了した時に送られるイベントです。
        /// </summary>
        event EventHandler Ending;

        /// <summary>
        /// このインスタンスの所有権が放棄された状態であるかどうかを示す値を取得します。
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// ファイル名を取得します。
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// 現在のインスタンスの状態を取得します。
        /// </summary>
        DXLibObjectState State { get; }

        /// <summary>
        /// 現在のファイルの総再生時間を取得します。
        /// </summary>
        double Duration { get; }

        /// <summary>
        /// 現在の再生位置を取得あるいは設定します。
        /// </summary>
        double Position { get; set; }

        /// <summary>
        /// ファイルを繰り返し再生するかどうかを示す値を取得あるいは設定します。
        /// </summary>
        bool Loop { get; set; }

        /// <summary>
        /// ファイルを再生し、最後に達したら先頭に戻ります。
        /// </summary>
        void Play();

        /// <summary>
        /// ファイルを一時停止します。再開すると続きから再生します。
        /// </summary>
        void Pause();

        /// <summary>
        /// ファイルを停止し、再開すると先頭から再生します。
        /// </summary>
        void Stop();
    }
}
