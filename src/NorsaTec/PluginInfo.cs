using NorsaTecIPlugin;

namespace NorsaTec
{
    /// <summary>
    /// プラグインを管理するクラス
    /// </summary>
    public class PluginInfo
    {
        /// <summary>
        /// プラグインの名称
        /// </summary>
        public string Name =string.Empty;
        /// <summary>
        /// メニュー名
        /// </summary>
        public string MenuName = string.Empty;
        /// <summary>
        /// プラグインのパス
        /// </summary>
        public string FilePath = string.Empty;
        /// <summary>
        /// プラグインのサポート種別
        /// </summary>
        public SupportType stype;
    }
}
