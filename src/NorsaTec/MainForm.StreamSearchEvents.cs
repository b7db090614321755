/*
 * Turns each line of the stream search into a timelineSc row and resets the search controls when
 * the stream ends. Both callbacks drop anything whose token is not the current searchToken. The
 * row is created through Invoke so that getNewRow runs on the UI thread and picks timelineScCpy
 * while PauseSearch is on. The row is then filled here and handed to GridAddRow, and gridUpdate is
 * invoked for c1FlexGrid1.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace NorsaTec
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// ストリーム検索の1行を受け取る。つぶやきはtimelineScの行になる(ポーズ中は保留用のコピーへ、件数はlogMaxSCまで)
        /// </summary>
        /// <param name="curToken">この行を読んだ検索の識別キー</param>
        /// <param name="text">受信したJSON1行</param>
        private void otw_s_OnRecieve(Guid curToken, string text)
        {
            // 止めた検索の残りの行は無視する
            if (curToken != this.searchToken) return;
            try
            {
                // A line that is not a JSON object throws and ends in the catch.
                JObject jObj = JObject.Parse(text);
                JToken jToken;
                // id_strを持つものだけがつぶやき。それ以外の通知は無視する
                if (!jObj.TryGetValue("id_str", out jToken)) return;
                DataRow dr = (DataRow)this.Invoke(new getNewRowDelegate(this.getNewRow), new object[] { this.timelineSc });

                // 公式RTは、retweetSourceDispなら元の発言者の行にする(otw_OnRecieveと同じ表示)
                JToken rt = jObj["retweeted_status"];
                // Example: @a retweets @b. With retweetSourceDisp on, the name, icon and reply id
                // are @b's and Status is "[↩]" + text + " [RT from @a]". With it off, they are
                // @a's and Status is "RT[↩] @b:" + text.
                JToken shown = rt != null && settingData.retweetSourceDisp ? rt : jObj;
                string name = getStringValue(shown["user"], "name");
                string screenName = getStringValue(shown["user"], "screen_name");
                dr["IsChanged"] = false;
                // This is always the outer id_str, so a retweet row carries the retweet's id, not
                // the original's.
                dr["Id"] = getStringValue(jObj, "id_str");
                // 1 shows the name, 2 shows "name(screen_name)", and any other value shows the
                // screen_name.
                dr["Name"] = settingData.nameVisibleType == 1 ? name : settingData.nameVisibleType == 2 ? name + "(" + screenName + ")" : screenName;
                dr["ScreenName"] = screenName;
                dr["IMGUrl"] = getStringValue(shown["user"], "profile_image_url");
                dr["InReplyToId"] = getStringValue(shown, "in_reply_to_status_id");
                string viaStr = getStringValue(shown, "source");
                dr["Client"] = viaStr;
                bool flg;
                // A value that bool.TryParse cannot read counts as false; favorited below works
                // the same way.
                dr["IsPrivate"] = bool.TryParse(getStringValue(shown["user"], "protected"), out flg) && flg;

                string retweetSuffix = string.Empty;
                string status;
                if (rt == null)
                {
                    status = getStringValue(jObj, "text");
                }
                else if (settingData.retweetSourceDisp)
                {
                    status = "[↩]" + getStringValue(rt, "text");
                    retweetSuffix = " [RT from @" + getStringValue(jObj["user"], "screen_name") + "]";
                }
                else
                {
                    status = "RT[↩] @" + getStringValue(rt["user"], "screen_name") + ":" + getStringValue(rt, "text");
                }
                status = status.Replace("\t", " ");
                // t.co展開
                if (settingData.chgTcoMode && jObj["entities"] != null && jObj["entities"]["urls"] != null)
                {
                    foreach (JToken url in jObj["entities"]["urls"].Children())
                    {
                        // Entries without an expanded URL are skipped; Replace changes every
                        // occurrence of the t.co link.
                        if (url["url"] != null && url["expanded_url"] != null && ((string)url["expanded_url"]).Length > 0)
                        {
                            status = status.Replace((string)url["url"], (string)url["expanded_url"]);
                        }
                    }
                }
                // StatusOrigin keeps the bare text; Status adds the via and RT suffixes to it.
                dr["StatusOrigin"] = status;
                viaStr = settingData.showClientName && viaStr.Length != 0 && !viaStr.Equals("web") ? " (via." + getText(viaStr) + ")" : string.Empty;
                dr["Status"] = status + viaStr + retweetSuffix;
                dr["favorited"] = bool.TryParse(getStringValue(jObj, "favorited"), out flg) && flg;
                // zz reads the hour part of an offset such as +0000 and '00' matches its minutes;
                // with an offset and DateTimeStyles.None, the result is in local time.
                dr["Time"] = DateTime.ParseExact(getStringValue(jObj, "created_at"), "ddd MMM dd HH':'mm':'ss zz'00' yyyy",
                    DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);

                GridAddRow(c1FlexGrid1, timelineSc, dr);
                this.Invoke(new dataGridChangeDelegate(gridUpdate), new object[] { this.c1FlexGrid1, this.timelineSc });
            }
            catch (Exception e)
            {
                // A bad line is marked with "※" through statusMessage and logged, and later lines
                // are still handled.
                statusMessage("※");
                logWrite(e);
            }
        }

        /// <summary>
        /// ストリーム検索の終了。検索条件を入力できる状態に戻す
        /// </summary>
        private void otw_s_OnDataOff(Guid curToken, int code, Exception ex)
        {
            // 止めた検索の終了は無視する(新しい検索を止めてしまうため)
            if (curToken != this.searchToken) return;
            try
            {
                // Invoke throws once the form's handle is gone, and the empty catch absorbs that.
                this.Invoke(new simpleDelegate(s_ButtonEnable));
            }
            catch
            {
                // 画面を閉じた後
            }
        }
    }
}
