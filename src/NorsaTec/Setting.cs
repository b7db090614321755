using System;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace NorsaTec
{
    /// <summary>
    /// One stored account; ToString returns the screen name so lists and combo boxes can show it
    /// directly.
    /// </summary>
    public class Members
    {
        public string screen_name = String.Empty;
        public string token = String.Empty;
        public string tokensecret = String.Empty;
        public override string ToString()
        {
            return screen_name;
        }
    }
    /// <summary>
    /// State of a saved search tab as written into Setting.SavedTabInfo.
    /// </summary>
    public class TabInfo
    {
        public int lastSearchIndex;
        public bool OpenBind;
        public int tabPositionInfo;
        public bool autoReload;
        public string lastSearchTarm = String.Empty;
        public string OrderInfo = String.Empty;
        /// <summary>
        /// Default auto-reload interval for a saved tab.
        /// </summary>
        public int autoReloadTiming = 60;
    }
    /// <summary>
    /// All persisted user settings; field initializers supply the defaults used when nothing has
    /// been stored yet.
    /// </summary>
    public class Setting
    {
        public Members[] memberCollection;
        /// <summary>
        /// 切替時、切替ごとに座標を保持するかどうか
        /// </summary>
        public bool PositionSave = false;

        /// <summary>
        /// 右クリックメニューのフォント設定を行うかどうか
        /// </summary>
        public bool FontChange = false;
        /// <summary>
        /// 改行入力時のみPostする
        /// </summary>
        public bool PostEnter = false;
        /// <summary>
        /// Mensションのに色を付けるかどうか(expired)
        /// </summary>
        public bool MensColorChange = false;
        /// <summary>
        /// TimeLineメール通知をするかどうか
        /// </summary>
        public bool useMailSendTimeLine = false;
        /// <summary>
        /// Mentions通知をするかどうか
        /// </summary>
        public bool useMailSendMentions = false;
        /// <summary>
        /// SMTP通信前POP認証を使用するかどうか
        /// </summary>
        public bool usePopBeforeSmtp = false;
        /// <summary>
        /// SMTP認証を使用するかどうか
        /// </summary>
        public bool useSmtpAuth = false;
        /// <summary>
        /// 通知ウィンドウ表示時に本体ウィンドウを表示するかどうか
        /// </summary>
        public bool updateShowMainWindow = false;
        /// <summary>
        /// ログの出力を行うかどうか。
        /// </summary>
        public bool logWrite = false;
        /// <summary>
        /// 最後に記録したログのID
        /// </summary>
        public decimal lastLogId = 0;
        /// <summary>
        /// 氏名表示をどう表示するか。
        /// </summary>
        public int nameVisibleType = 0;

        /// <summary>
        /// TimeLine更新時間
        /// </summary>
        /// <remarks>
        ///  45 あたり　２分に 120
        /// </remarks>
        public int tlTimer = 80;

        /// <summary>
        /// Mentions更新時間
        /// </summary>
        /// <remarks>
        ///  180 あたり　1時間に 20
        /// </remarks>
        public int mnTimer = 180;

        /// <summary>
        /// TimeLine取得件数
        /// </summary>
        public int tlCount = 50;

        /// <summary>
        /// Log row limit for the timeline grid.
        /// </summary>
        public int logMaxTL = 1000;

        /// <summary>
        /// Log row limit for the search grid.
        /// </summary>
        public int logMaxSC = 2000;

        /// <summary>
        /// -1 means no account from memberCollection has been chosen.
        /// </summary>
        public int membersIndex = -1;

        public bool viewIcon = true;
        /// <summary>
        /// Icon display and icon caching toggles.
        /// </summary>
        public bool useCash = true;

        /// <summary>
        /// Main window size and position.
        /// </summary>
        public int fWidth = 500;
        public int fHeight = 400;
        public int mainHeight = 290;

        public int fTop = 50;
        public int fLeft = 50;


        /// <summary>
        /// 使用するフォント名
        /// </summary>
        public string fontFamily = "MS UI Gothic";

        /// <summary>
        /// 使用するフォントサイズ
        /// </summary>
        public float fontSize = 9.0f;

        /// <summary>
        /// 親のワークエリア（？）もフォント変更が反映される
        /// </summary>
        public bool fontFormTarget = true;

        /// <summary>
        /// Mensションに色を付ける場合の色
        /// </summary>
        public string mensColor = "Red";

        /// <summary>
        /// その他Retweet等に付くマーク。
        /// </summary>
        public string retweetMark = "RT";

        /// <summary>
        /// Twitter 接続のConsumerKey
        /// </summary>
        public string ConsumarKey = String.Empty;
        /// <summary>
        /// Twitter 接続のConsumerSecret
        /// </summary>
        public string ConsumarSecret = String.Empty;

        /// <summary>
        /// TimeLineのどの発言を通知対象にするか。
        /// </summary>
        public string useMailSendTimeLineFilter = String.Empty;

        /// <summary>
        /// SMTPサーバー名
        /// </summary>
        public string smtpServer = String.Empty;

        /// <summary>
        /// POPサーバー名
        /// </summary>
        public string popServer = String.Empty;
        /// <summary>
        /// SMTPサーバーポート番号
        /// </summary>
        public int smtpServerPort = 25;

        /// <summary>
        /// POPサーバーポート番号
        /// </summary>
        public int popServerPort = 110;

        /// <summary>
        /// SMTPサーバーのユーザ名
        /// </summary>
        public string smtpUser = String.Empty;

        /// <summary>
        /// SMTPサーバーのパスワード
        /// </summary>
        public string smtpPass = String.Empty;

        /// <summary>
        /// 送信メールの題名
        /// </summary>
        public string mailMessageTitle = "[Twitter新着]";

        /// <summary>
        /// 送信先メールアドレス
        /// </summary>
        public string mailSendTo = String.Empty;

        /// <summary>
        /// 送信先メールアドレスの送信元アドレス(未使用)
        /// </summary>
        public string fromAddr = "anonymous@mail.com.com";

        /// <summary>
        /// 送信メールテンプレート１
        /// </summary>
        public string mailMessageTemplate = "Twitter新着がありました。{0}{1}";

        /// <summary>
        /// 送信タイムラインテンプレート
        /// </summary>
        public string mailMessageTimeLineTemplate = "\r\n-TIME LINE-\r\n{0}";
        /// <summary>
        /// 送信メッセージテンプレート
        /// </summary>
        public string mailMessageMentionsTemplate = "\r\n-MENTIONS-\r\n{0}";
        /// <summary>
        /// 送信メール時の一文のテンプレート
        /// </summary>
        public string mailMessageLineTemplate = "{0}:{1} ({2})\r\n";

        /// <summary>
        /// (expired)
        /// </summary>
        public int mailMargin = 5;

        /// <summary>
        /// 起動後TLとMentionの自動更新をするかどうか。
        /// </summary>
        public bool autoReload = true;

        /// <summary>
        /// つぶやき元からアプリを表示
        /// </summary>
        public bool showClientName = true;

        /// <summary>
        /// ブラウザパス
        /// </summary>
        public string openBrowser = String.Empty;

        /// <summary>
        /// 新規発言が入ったらタブの色を変えるかどうか。(未使用)
        /// </summary>
        public bool updateChangeTabColor = true;

        /// <summary>
        /// ログの出力先ディレクトリ
        /// </summary>
        public string logDirectory = "log";

        /// <summary>
        /// 検索条件ストック
        /// </summary>
        public AutoCompleteStringCollection searchHistory = new AutoCompleteStringCollection();

        /// <summary>
        /// ＃で検索する必ず入力されている文字列
        /// </summary>
        public string constHushTag = String.Empty;

        /// <summary>
        /// 一度に複数プロセス起動を禁止するかどうか。
        /// </summary>
        public bool useMutex = true;

        /// <summary>
        /// 起動時にタスクトレイに格納するかどうか。
        /// </summary>
        public bool InTaskTray = true;

        /// <summary>
        /// 次のと開いた文費取得を押した時、タブ内の情報をクリアしないで取得するかどうか。
        /// </summary>
        public bool MoreReadNotClear = true;

        /// <summary>
        /// 保存されているタブの情報。
        /// </summary>
        public TabInfo[] SavedTabInfo = new TabInfo[] { };

        /// <summary>
        /// ミュートリスト
        /// </summary>
        public muteInfo[] muteUserList = new muteInfo[] { };

        /// <summary>
        /// 日本語Search許可フラグ
        /// </summary>
        public bool jpSearchFlg = true;

        /// <summary>
        /// 通知するタイムライン情報
        /// </summary>
        public string mailSendTime = String.Empty;

        /// <summary>
        /// t.coのURLチェンジを行うかどうか
        /// </summary>
        public bool chgTcoMode = true;

        /// <summary>
        /// ＴＬ表示NGリスト
        /// </summary>
        public string[] NgWords = new string[]{};

        /// <summary>
        /// Retweetをメンション表示するか
        /// </summary>
        public bool retweetMentionView = true;



        /// <summary>
        /// Whether retweets made by a user are shown.
        /// </summary>
        public bool ShowUserReTweet = false;

        /// <summary>
        /// Whether to check for a newer version.
        /// </summary>
        public bool CheckVersion = false;

        /// <summary>
        /// 引用をRT表記
        /// </summary>
        public bool InReplyToRT = false;

        /// <summary>
        /// DMタブを表示するか
        /// </summary>
        public bool hideMailTab = false;

        /// <summary>
        /// URLを短縮化するモード
        /// Bitly or MetaTwitter
        /// </summary>
        public bool chgShortUrlMode = false;

        /// <summary>
        /// ログ１行
        /// </summary>
        public string logFormat = "{0}\t{1}\t{2}\t{3}\t{4}";

        /// <summary>
        /// 自分のつぶやきの削除を行うかどうか
        /// </summary>
        public bool deleteEnable = true;

        /// <summary>
        /// ポスト画面で選択した文字を検索する機能
        /// </summary>
        public bool ShowSelection = false;

        /// <summary>
        /// クライアント名が＊付きの場合は表示しない
        /// </summary>
        public bool retweetSourceDisp = true;

        /// <summary>
        /// タイトルバーの表示方法
        /// </summary>
        public string TitleBarDisp = "NorsaTec{0}";


        /// <summary>
        /// DB暗号化を行うかどうか
        /// </summary>
        public bool CryptFlg = false;

    }
}
