/*
 * Shared helpers of the main form: the column schema of the timeline tables, row creation that
 * goes to a holding copy while a timeline is paused, an all-or-nothing save of settingData,
 * loading the user's lists into listData, a lock-guarded error log, and the reset of the stream
 * search controls. getNewRow reads PauseHome, PauseMens and PauseSearch to choose between
 * timelineDt, timelineMn, timelineSc and their Cpy tables. logWrite is where the other methods'
 * catches end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using oAuthLib;

namespace NorsaTec
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// 設定ファイル名(作業フォルダ)
        /// </summary>
        const string SettingFile = "Setting.xml";
        /// <summary>
        /// エラーログの書き込みを直列化する
        /// </summary>
        static readonly object logLock = new object();

        /// <summary>
        /// タイムライン表示用の列を作成する(bandWidthの列順)
        /// </summary>
        /// <param name="dt">対象テーブル</param>
        public static void makeColumns(DataTable dt)
        {
            // The grid shows these columns in this order, IC first. A string stored into Id, such
            // as id_str in otw_s_OnRecieve, is converted to decimal when it is set.
            dt.Columns.Add("IC", typeof(Image));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Status", typeof(string));
            dt.Columns.Add("Time", typeof(DateTime));
            dt.Columns.Add("Id", typeof(decimal));
            dt.Columns.Add("StatusOrigin", typeof(string));
            dt.Columns.Add("ScreenName", typeof(string));
            dt.Columns.Add("IMGUrl", typeof(string));
            dt.Columns.Add("InReplyToId", typeof(string));
            dt.Columns.Add("IsPrivate", typeof(bool));
            dt.Columns.Add("favorited", typeof(bool));
            dt.Columns.Add("Client", typeof(string));
            dt.Columns.Add("IsChanged", typeof(bool));
        }

        /// <summary>
        /// 新しい行を返す。ポーズ中の表は、表示保留用のコピーの行になる
        /// </summary>
        /// <param name="dt">追加先のテーブル</param>
        /// <returns>新しい行</returns>
        private DataRow getNewRow(DataTable dt)
        {
            // A row made by a Cpy table can only be added to that table, so while paused the
            // caller must add it to the copy, not to dt.
            if (dt == timelineDt && PauseHome)
            {
                return timelineDtCpy.NewRow();
            }
            if (dt == timelineMn && PauseMens)
            {
                return timelineMnCpy.NewRow();
            }
            if (dt == timelineSc && PauseSearch)
            {
                return timelineScCpy.NewRow();
            }
            // Any other table, or a timeline that is not paused, gets a row of its own.
            return dt.NewRow();
        }

        /// <summary>
        /// 設定をXMLファイルに保存する。一時ファイルに書いてから置き換えるので、途中で落ちても半端なファイルは残らない
        /// </summary>
        private void saveSetting()
        {
            // The relative name resolves against the current directory, as SettingFile does.
            string tmp = SettingFile + ".tmp";
            // Line breaks in the mail templates are written as entities, so "\r\n" reads back unchanged.
            XmlWriterSettings xs = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize };
            using (XmlWriter xw = XmlWriter.Create(tmp, xs))
            {
                new XmlSerializer(typeof(Setting)).Serialize(xw, settingData);
            }
            if (File.Exists(SettingFile))
            {
                // File.Replace swaps the new file in one step; null keeps no backup of the old
                // one.
                File.Replace(tmp, SettingFile, null);
            }
            else
            {
                // On the first save there is no file to replace, and File.Replace needs one.
                File.Move(tmp, SettingFile);
            }
        }

        /// <summary>
        /// 自分のリスト一覧を取得する(キーは"@owner/slug")
        /// </summary>
        private void getListList()
        {
            string res = getWebTwitter(oAuthTwitter.Method.GET, "https://api.twitter.com/1.1/lists/list.json", string.Empty);
            try
            {
                Dictionary<string, string> lists = new Dictionary<string, string>();
                // A response that is not a JSON array, such as an error object, throws here and
                // ends in the catch.
                foreach (JToken item in JArray.Parse(res))
                {
                    // Indexer assignment: a repeated full_name keeps the last id instead of
                    // throwing.
                    lists[getStringValue(item, "full_name")] = getStringValue(item, "id_str");
                }
                // listData is replaced only after every item has been read, so a failure keeps the
                // old entries while listLoaded turns false.
                listData = lists;
                listLoaded = true;
            }
            catch (Exception ex)
            {
                listLoaded = false;
                logWrite(ex);
            }
        }

        /// <summary>
        /// 例外をエラーログに追記する。どのスレッドからも呼べて、例外は投げない
        /// </summary>
        /// <param name="ex">例外</param>
        private void logWrite(Exception ex)
        {
            try
            {
                // The lock is static, so callers on every thread and every MainForm instance
                // append one entry at a time.
                lock (logLock)
                {
                    using (StreamWriter sw = new StreamWriter("log.txt", true))
                    {
                        sw.WriteLine(ex.ToString());
                        // Each entry is the exception text followed by a dashed line with the
                        // local time.
                        sw.WriteLine("-----------------------------------" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// ストリーム検索を止め、検索条件を入力できる状態に戻す
        /// </summary>
        private void s_ButtonEnable()
        {
            // This touches controls, so otw_s_OnDataOff calls it through Invoke on the UI thread.
            otw_s.stopOAuthWebStream();
            button7.Enabled = true;
            button8.Enabled = false;
            comboBox2.Enabled = true;
            textBox3.Enabled = true;
        }
    }
}
