namespace NorsaTecIPlugin
{
    /// <summary>
    /// プラグインが扱う対象の種別
    /// </summary>
    /// <remarks>
    /// The row menu tests a plugin's kind with (stype | X) == X, so each kind is its own bit.
    /// </remarks>
    public enum SupportType
    {
        /// <summary>ハッシュタグ</summary>
        Hash = 1,
        /// <summary>ハッシュタグ(Hashの別名)</summary>
        HashTag = Hash,
        /// <summary>URL</summary>
        Url = 2,
        /// <summary>ユーザー</summary>
        User = 4
    }

    /// <summary>
    /// プラグインタブの種別
    /// </summary>
    /// <remarks>
    /// "Unload all tabs" keeps tabs that are only Message and closes the others.
    /// </remarks>
    public enum IWNTwitType
    {
        /// <summary>メッセージタブ(一括クローズで閉じない)</summary>
        Message = 1,
        /// <summary>通常タブ</summary>
        Tab = 2
    }
}
