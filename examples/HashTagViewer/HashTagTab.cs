// プラグインの例(example plugin): 行メニューの #tag をタブに開き、本体を通して取得・投稿する。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using NorsaTecIPlugin;

namespace HashTagViewer
{
    /// <summary>
    /// ハッシュタグを含むつぶやきを一覧するタブ。POST はタグを付けて投稿する
    /// </summary>
    public class HashTagTab : IWNTwitTab
    {
        const string Api = "https://api.twitter.com/1.1/";
        readonly ListBox list = new ListBox();
        readonly Label info = new Label();
        /// <summary>一覧の取得先</summary>
        string url = string.Empty;
        /// <summary>投稿に付ける #tag</summary>
        string tag = string.Empty;
        /// <summary>待っている非同期取得の紐付けキー</summary>
        string waiting = string.Empty;

        public HashTagTab()
        {
            Button reload = new Button { Text = "更新", Dock = DockStyle.Right };
            Button close = new Button { Text = "閉じる", Dock = DockStyle.Right };
            reload.Click += (s, e) => Reload();
            // 本体がタブを破棄する
            close.Click += (s, e) => OnCloseTab();
            info.Dock = DockStyle.Fill;
            info.TextAlign = ContentAlignment.MiddleLeft;
            Panel bar = new Panel { Dock = DockStyle.Top, Height = 28 };
            bar.Controls.AddRange(new Control[] { info, reload, close });
            list.Dock = DockStyle.Fill;
            Controls.Add(list);
            Controls.Add(bar);
        }

        /// <summary>行メニューに出す名前</summary>
        public override string MenuName
        {
            get { return "ハッシュタグ表示(例)"; }
        }

        /// <summary>行メニューの #tag の下に出る</summary>
        public override SupportType Support
        {
            get { return SupportType.Hash; }
        }

        public override void OpenAction(SupportType type, string text)
        {
            Text = text;
            if (type == SupportType.User)
            {
                url = Api + "statuses/user_timeline.json?screen_name=" + Uri.EscapeDataString(text.TrimStart('@'));
            }
            else
            {
                url = Api + "search/tweets.json?q=" + Uri.EscapeDataString(text);
            }
            tag = type == SupportType.Hash ? text : string.Empty;

            // 最初は同期で取得する
            ShowStatuses(OnGetTwitter(url));
        }

        /// <summary>非同期で取り直す。結果は NotSyncWebDataReturns に届く</summary>
        void Reload()
        {
            waiting = OnGetTwitterNotSync(url);
        }

        public override void NotSyncWebDataReturns(string id, string data)
        {
            if (id == waiting)
            {
                ShowStatuses(data);
            }
        }

        public override string PostClickAction(string text)
        {
            // 本体はこの文字列を status として statuses/update に送る。空なら送らない
            if (text.Trim().Length == 0)
            {
                return string.Empty;
            }
            return text.Contains(tag) ? text : text + " " + tag;
        }

        public override void EndPostAction(bool result)
        {
            info.Text = result ? "投稿しました" : "投稿できませんでした";
            if (result)
            {
                Reload();
            }
        }

        /// <summary>search/tweets の {"statuses": [...]} か user_timeline の [...] を一覧に出す</summary>
        void ShowStatuses(string json)
        {
            list.Items.Clear();
            if (json.Length == 0)
            {
                info.Text = "取得できませんでした";
                return;
            }
            object data = new JavaScriptSerializer().DeserializeObject(json);
            IDictionary<string, object> found = data as IDictionary<string, object>;
            foreach (IDictionary<string, object> s in (IEnumerable)(found != null ? found["statuses"] : data))
            {
                list.Items.Add("@" + ((IDictionary<string, object>)s["user"])["screen_name"] + ": " + s["text"]);
            }
        }
    }
}
