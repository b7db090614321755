/*
 * Base class for plugin tabs. The host subscribes to the events, and a plugin calls the protected
 * On helpers. Each helper passes the tab itself to the host's handler and returns its result, or
 * string.Empty or false when nothing is subscribed. loadPlugins creates an instance at start-up
 * only to read MenuName and Support.
 */
using System.Windows.Forms;

namespace NorsaTecIPlugin
{
    /// <summary>
    /// プラグインタブの基底クラス。本体がタブとして開き、イベントで Twitter API を仲介する。
    /// </summary>
    public abstract class IWNTwitTab : TabPage
    {
        /// <summary>
        /// Each delegate takes the calling tab, so one host handler can serve many tabs.
        /// </summary>
        public delegate string GetTwitterDelegate(IWNTwitTab tab, string url);
        public delegate string PostTwitterDelegate(IWNTwitTab tab, string url, string param);
        public delegate bool SimpleDelegate(IWNTwitTab tab);

        /// <summary>同期取得。本体が応答本文を返す</summary>
        public event GetTwitterDelegate GetTwitter;
        /// <summary>非同期取得。本体は紐付けキーを返し、応答は NotSyncWebDataReturns に届く</summary>
        public event GetTwitterDelegate GetTwitterNotSync;
        /// <summary>同期投稿</summary>
        public event PostTwitterDelegate PostTwitter;
        /// <summary>非同期投稿</summary>
        public event PostTwitterDelegate PostTwitterNotSync;
        /// <summary>タブを閉じる</summary>
        public event SimpleDelegate CloseTab;

        /// <summary>タブの種別</summary>
        public IWNTwitType stype = IWNTwitType.Tab;

        /// <summary>行メニューに出す名前(起動時に本体が読む)</summary>
        public abstract string MenuName { get; }
        /// <summary>行メニューでどの種別(#tag, URL, @user)の下に出すか(起動時に本体が読む)</summary>
        public abstract SupportType Support { get; }

        /// <summary>メニューから開かれた時、対象の種別と文字列(#tag, URL, @user)を受け取る</summary>
        public abstract void OpenAction(SupportType type, string text);
        /// <summary>非同期呼び出しの結果(UIスレッドで呼ばれる)</summary>
        public abstract void NotSyncWebDataReturns(string id, string data);
        /// <summary>POST押下時。投稿する本文を返す(本体が status として投稿する。空なら投稿しない)</summary>
        public abstract string PostClickAction(string text);
        /// <summary>投稿の結果</summary>
        public abstract void EndPostAction(bool result);

        protected string OnGetTwitter(string url)
        {
            // With several handlers subscribed, the value returned is the last handler's.
            return GetTwitter == null ? string.Empty : GetTwitter(this, url);
        }

        protected string OnGetTwitterNotSync(string url)
        {
            return GetTwitterNotSync == null ? string.Empty : GetTwitterNotSync(this, url);
        }

        protected string OnPostTwitter(string url, string param)
        {
            // param is passed to the handler unchanged, and string.Empty comes back when no
            // handler is subscribed.
            return PostTwitter == null ? string.Empty : PostTwitter(this, url, param);
        }

        protected string OnPostTwitterNotSync(string url, string param)
        {
            return PostTwitterNotSync == null ? string.Empty : PostTwitterNotSync(this, url, param);
        }

        protected bool OnCloseTab()
        {
            // This is false when no handler is subscribed; otherwise it is the handler's answer.
            return CloseTab != null && CloseTab(this);
        }
    }
}
