/*
 * Builds the right-click menu for timeline rows in the main form's C1FlexGrid timelines, and
 * handles the items on that menu. On a right click over a data row, dataGridView1_MouseUp stores
 * the row's id, screen name, original status, grid and row index in shared form fields. It then
 * scans the status text for @names, links and hashtags and adds menu items that depend on the row,
 * the current user, the mute list and any loaded plugins. The click handlers run later and read
 * those shared fields, so each one acts on whichever row was right-clicked last. Some handlers
 * work on that row directly: following its reply chain into a new tab, expanding its links in
 * place, or toggling mute or block for its author.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Net;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Collections.Generic;
using C1.Win.C1FlexGrid;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.Xml.Serialization;
using oAuthLib;
using NorsaTecIPlugin;

namespace NorsaTec
{
    /// <summary>
    /// WNTwitメイン画面クラス
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region "データグリッドコントロールイベント"

        /// <summary>
        /// データグリッドコントロールのマウスクリック（右クリック処理用）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                C1.Win.C1FlexGrid.C1FlexGrid dg = (C1.Win.C1FlexGrid.C1FlexGrid)sender;
                C1.Win.C1FlexGrid.HitTestInfo hi = dg.HitTest(e.X, e.Y);
                // Only a right click on a data row builds a menu. Row 0 and a negative hit row, as
                // returned outside any row, fall through with nothing shown.
                if (hi.Row > 0)
                {
                    if (e.Button == MouseButtons.Right)
                    {
                        // A fresh menu is built on every right click. The tmp fields set next are
                        // what every handler below reads, so they must be set before any item is
                        // clicked, and the next right click replaces them.
                        ContextMenuStrip cmenu = new ContextMenuStrip();

                        //ポップメニューキー情報
                        tmpId = dg.Rows[hi.Row]["Id"].ToString();
                        tmpName = dg.Rows[hi.Row]["ScreenName"].ToString();
                        tmpStatus = dg.Rows[hi.Row]["StatusOrigin"].ToString();
                        tmpLine = dg;      //ポップメニューアイテム用保持（ポップメニューのアイテム変更イベントからコントロールデータを取る）
                        tmpLineNo = hi.Row;

                        ToolStripMenuItem reply = new ToolStripMenuItem();
                        reply.Text = "返信";
                        reply.Click += new EventHandler(res_Click);
                        cmenu.Items.Add(reply);

                        string pstrType = "";

                        // A DBNull flag counts as not protected. A protected row gets the "(‡)"
                        // marker on its quote item.
                        if (dg.Rows[hi.Row]["IsPrivate"] != System.DBNull.Value &&
                            (bool)dg.Rows[hi.Row]["IsPrivate"] == true)
                        {
                            pstrType = "(‡)";
                        }

                        ToolStripMenuItem retweet2 = new ToolStripMenuItem();
                        retweet2.Text = "引用" + pstrType;
                        retweet2.Click += new EventHandler(ret2_Click);
                        cmenu.Items.Add(retweet2);

                        ToolStripMenuItem retweet3 = new ToolStripMenuItem();
                        retweet3.Text = "引用（公式）";
                        retweet3.Click += new EventHandler(ret3_Click);

                        cmenu.Items.Add(retweet3);

                        // Official retweet, with its separator, is offered only when the row's
                        // author is not the signed-in user.
                        if (!dg.Rows[hi.Row]["ScreenName"].Equals(this.curName))
                        {
                            ToolStripSeparator tss2 = new ToolStripSeparator();
                            cmenu.Items.Add(tss2);

                            ToolStripMenuItem retmenu = new ToolStripMenuItem();
                            retmenu.Text = "公式リツイート";
                            retmenu.Click += new EventHandler(ret1_Click);
                            cmenu.Items.Add(retmenu);
                        }

                        // The favourite item appears only when the row has a favourite flag. Its
                        // text offers to add or to remove the favourite, based on the current
                        // flag, and the same handler serves both cases.
                        if (dg.Rows[hi.Row]["favorited"] != System.DBNull.Value)
                        {
                            ToolStripMenuItem favorita = new ToolStripMenuItem();
                            if ((bool)dg.Rows[hi.Row]["favorited"] == false)
                            {
                                favorita.Text = "お気に入り";
                            }
                            else
                            {
                                favorita.Text = "お気に入り解除";
                            }
                            favorita.Click += new EventHandler(fab_Click);
                            cmenu.Items.Add(favorita);
                        }

                        // The reply-reference item needs a non-empty InReplyToId; replyView_Click
                        // walks the chain from that id.
                        if (dg.Rows[hi.Row]["InReplyToId"].ToString().Length > 0)
                        {
                            ToolStripMenuItem reply2 = new ToolStripMenuItem();
                            reply2.Text = "リプライ参照";
                            reply2.Click += new EventHandler(replyView_Click);
                            cmenu.Items.Add(reply2);
                        }

                        // Delete is offered for the user's own posts and for rows whose Status
                        // carries the " [RT from @name]" suffix naming the current user.
                        // replyView_Click builds that same suffix for retweets when retweet
                        // sources are shown.
                        if (dg.Rows[hi.Row]["ScreenName"].Equals(this.curName) ||
                            dg.Rows[hi.Row]["Status"].ToString().Contains("[RT from @" + this.curName + "]"))
                        {
                            ToolStripMenuItem del = new ToolStripMenuItem();
                            del.Text = "削除";
                            del.Click += new EventHandler(del_Click);
                            cmenu.Items.Add(del);
                        }

                        ToolStripSeparator tss4 = new ToolStripSeparator();
                        cmenu.Items.Add(tss4);

                        ToolStripMenuItem utl2 = new ToolStripMenuItem();
                        utl2.Text = "Userページ";
                        utl2.Click += new EventHandler(utl2_Click);
                        cmenu.Items.Add(utl2);

                        ToolStripMenuItem utl3 = new ToolStripMenuItem();
                        utl3.Text = "ブラウザで開く";
                        utl3.Click += new EventHandler(utl3_Click);
                        cmenu.Items.Add(utl3);

                        ToolStripSeparator tss5 = new ToolStripSeparator();
                        cmenu.Items.Add(tss5);

                        ToolStripMenuItem block = new ToolStripMenuItem();

                        block.Click += new EventHandler(block_Click);
                        // A grid whose Tag holds the int 10 lists blocked users, so its item
                        // unblocks. block_Click reads the "1"/"0" Tag to pick the confirm text and
                        // the postFromId code.
                        if (dg.Tag != null && dg.Tag.Equals(10))
                        {
                            // Blockチェック中
                            block.Text = "ブロック解除";
                            block.Tag = "1";
                        }
                        else
                        {
                            block.Text = "ブロックする";
                            block.Tag = "0";
                        }

                        cmenu.Items.Add(block);

                        ToolStripMenuItem mute = new ToolStripMenuItem();
                        mute.Click += new EventHandler(mute_Click);
                        // The Tag set here is not used by mute_Click, which checks the mute list
                        // again itself. Only the text shown depends on this check.
                        if (!CheckMute(tmpName))
                        {
                            mute.Text = "ミュートする";
                            mute.Tag = "1";
                        }
                        else
                        {
                            mute.Text = "ミュート解除";
                            mute.Tag = "0";
                        }

                        cmenu.Items.Add(mute);

                        Dictionary<int, string> pdics = null;
                        Dictionary<int, string> purldics = null;
                        Dictionary<int, string> ptagdics = null;

                        pdics = new Dictionary<int, string>();
                        purldics = new Dictionary<int, string>();
                        ptagdics = new Dictionary<int, string>();

                        // The author goes in under key -1, which the scan below never visits
                        // because it starts at 0. The entry survives unchanged, comes first in
                        // reply-all, and any later mention with the same value is dropped as a
                        // duplicate.
                        pdics.Add(-1, "@" + tmpName);

                        string pstrText = dg.Rows[hi.Row]["Status"].ToString();
                        // The scan below treats the keys of these three dictionaries as character
                        // positions where a name, link or tag token may start. The value stored at
                        // a key is replaced by the full token once the scan reaches the token's
                        // end.
                        setDicList(pstrText, "@", pdics);
                        setDicList(pstrText, "＠", pdics);
                        setDicList(pstrText, "http://", purldics);
                        setDicList(pstrText, "https://", purldics);
                        setDicList(pstrText, "#", ptagdics);
                        setDicList(pstrText, "＃", ptagdics);

                        // Scanner state: inToken says a token is open, findType gives its kind (0
                        // name, 1 link, 2 tag), and tokenStart is the key that will receive its
                        // text.
                        bool inToken = false;
                        StringBuilder pstrToken = new StringBuilder();
                        int findType = -1;
                        int tokenStart = -1;

                        for (int i = 0; i < pstrText.Length; i++)
                        {
                            if (inToken == false)
                            {
                                // Start positions are checked in order: name, then link, then tag.
                                // If one position is a key in more than one dictionary, the later
                                // check overwrites findType and the tag kind wins.
                                if (pdics.ContainsKey(i))
                                {
                                    pstrToken = new StringBuilder(pstrText[i].ToString());
                                    inToken = true;
                                    findType = 0;
                                    tokenStart = i;
                                }

                                if (purldics.ContainsKey(i))
                                {
                                    pstrToken = new StringBuilder(pstrText[i].ToString());
                                    inToken = true;
                                    findType = 1;
                                    tokenStart = i;
                                }

                                if (ptagdics.ContainsKey(i))
                                {
                                    pstrToken = new StringBuilder(pstrText[i].ToString());
                                    inToken = true;
                                    findType = 2;
                                    tokenStart = i;
                                }
                            }
                            else
                            {
                                // A token grows while each character is in this ASCII class of
                                // link-safe characters. ':' continues only a link, so in "@abc:
                                // hi" the name token ends at the colon as "@abc".
                                if (Regex.IsMatch(pstrText[i].ToString(), "[-_.!~*'()a-zA-Z0-9;:/?@&=+$,%#]", RegexOptions.IgnoreCase) &&
                                     (findType == 1 || pstrText[i] != ':'))
                                {
                                    pstrToken.Append(pstrText[i]);
                                }
                                else
                                {
                                    // 終わり
                                    if (inToken == true)
                                    {
                                        if (findType == 0)
                                        {
                                            //名前
                                            pstrToken.Replace("＠", "@");
                                            // Names: a full-width ＠ becomes "@", and colons are
                                            // stripped before comparing. If another entry already
                                            // holds the same name, this start position is dropped,
                                            // which also removes a mention of the author. A bare
                                            // "@" is dropped as well. Otherwise the key now maps
                                            // to the full name.
                                            if (pdics.ContainsValue(pstrToken.ToString().Replace(":", "")))
                                            {
                                                pdics.Remove(tokenStart);
                                            }
                                            else
                                            {
                                                if (!pstrToken.ToString().Trim().Equals("@"))
                                                {
                                                    pdics[tokenStart] = pstrToken.ToString().Replace(":", "");
                                                }
                                                else
                                                {
                                                    pdics.Remove(tokenStart);
                                                }
                                            }

                                            // Ending a token does not test the current character
                                            // as a new start. A marker directly after a terminator
                                            // is therefore seen only if it also passes the class
                                            // test above.
                                            inToken = false;

                                        }
                                        else if (findType == 1)
                                        {
                                            //url
                                            if (purldics.ContainsValue(pstrToken.ToString()))
                                            {
                                                purldics.Remove(tokenStart);
                                            }
                                            else
                                            {
                                                if (!pstrToken.ToString().Trim().Equals("@"))
                                                {
                                                    purldics[tokenStart] = pstrToken.ToString();
                                                }
                                                else
                                                {
                                                    purldics.Remove(tokenStart);
                                                }
                                            }

                                            inToken = false;

                                        }
                                        else if (findType == 2)
                                        {
                                            // For tags, a character that failed the ASCII test may
                                            // still continue the tag if it is full-width
                                            // alphanumeric, kana or kanji. For example, in "#東京
                                            // です" both kanji are appended and the space closes the
                                            // tag as "#東京".
                                            if (Regex.IsMatch(pstrText[i].ToString(), "[Ａ-Ｚａ-ｚ０-９ぁ-ヶ一-龠朗-鶴々ー]+"))
                                            {
                                                pstrToken.Append(pstrText[i]);
                                            }
                                            else
                                            {
                                                // 全角は許可
                                                pstrToken.Replace('＃', '#');
                                                // A tag that duplicates an existing value, or is
                                                // only "#", loses its key. A full-width ＃ was turned
                                                // into "#" first, so "＃abc" and "#abc" count as the
                                                // same tag.
                                                if (ptagdics.ContainsValue(pstrToken.ToString()))
                                                {
                                                    ptagdics.Remove(tokenStart);
                                                }
                                                else
                                                {
                                                    if (!pstrToken.ToString().Equals("#"))
                                                    {
                                                        ptagdics[tokenStart] = pstrToken.ToString();
                                                    }
                                                    else
                                                    {
                                                        ptagdics.Remove(tokenStart);
                                                    }
                                                }
                                                // inToken is cleared only in the closing branch.
                                                // After an appended non-ASCII character the tag
                                                // stays open.
                                                inToken = false;
                                            }

                                        }

                                    }
                                }
                            }
                        }

                        // 最後まで文字が残っていんたら終わりなので拾う
                        if (inToken == true)
                        {
                            // The same closing rules run for a token that reaches the end of the
                            // text. These name and link checks compare the untrimmed token against
                            // "@".
                            if (findType == 0)
                            {
                                //名前
                                pstrToken.Replace("＠", "@");
                                if (pdics.ContainsValue(pstrToken.ToString().Replace(":", "")))
                                {
                                    pdics.Remove(tokenStart);
                                }
                                else
                                {
                                    if (!pstrToken.ToString().Equals("@"))
                                    {
                                        pdics[tokenStart] = pstrToken.ToString().Replace(":", "");
                                    }
                                    else
                                    {
                                        pdics.Remove(tokenStart);
                                    }
                                }

                            }
                            else if (findType == 1)
                            {
                                //url
                                if (purldics.ContainsValue(pstrToken.ToString()))
                                {
                                    purldics.Remove(tokenStart);
                                }
                                else
                                {
                                    if (!pstrToken.ToString().Equals("@"))
                                    {
                                        purldics[tokenStart] = pstrToken.ToString();
                                    }
                                    else
                                    {
                                        purldics.Remove(tokenStart);
                                    }
                                }

                            }
                            else if (findType == 2)
                            {
                                //tag
                                // 全角は許可
                                pstrToken.Replace('＃', '#');
                                if (ptagdics.ContainsValue(pstrToken.ToString()))
                                {
                                    ptagdics.Remove(tokenStart);
                                }
                                else
                                {
                                    if (!pstrToken.ToString().Equals("#"))
                                    {
                                        ptagdics[tokenStart] = pstrToken.ToString();
                                    }
                                    else
                                    {
                                        ptagdics.Remove(tokenStart);
                                    }
                                }
                            }

                            inToken = false;
                        }

                        // One separator goes before the name, link and tag items, and only when at
                        // least one was found.
                        if (pdics.Count > 0 || purldics.Count > 0 || ptagdics.Count > 0)
                        {
                            ToolStripSeparator tss2 = new ToolStripSeparator();
                            cmenu.Items.Add(tss2);
                        }

                        // acnt counts names other than the signed-in user, including the author at
                        // key -1. An author who mentions one other user gives 2, so "reply to all"
                        // appears, with Tag set to the two names each followed by a space.
                        int acnt = 0;
                        StringBuilder userNames = new StringBuilder();
                        foreach (int pkey in pdics.Keys)
                        {
                            if (pdics[pkey] != null)
                            {
                                if (!pdics[pkey].Equals("@" + this.curName))
                                {
                                    userNames.Append(pdics[pkey]);
                                    userNames.Append(" ");
                                    acnt++;
                                }
                            }
                        }

                        if (acnt > 1)
                        {
                            ToolStripMenuItem replyAll = new ToolStripMenuItem();
                            replyAll.Text = "全員に返信";
                            replyAll.Tag = userNames.ToString();
                            replyAll.Click += new EventHandler(res2_Click);
                            // Index 1 puts "reply to all" right after the plain reply item, which
                            // is always first.
                            cmenu.Items.Insert(1, replyAll);
                        }

                        // Each remaining name, including the author and the signed-in user,
                        // becomes an item handled by mi_Click. Links and tags follow in the same
                        // way.
                        foreach (int pkey in pdics.Keys)
                        {
                            if (pdics[pkey] != null)
                            {
                                ToolStripMenuItem usermenu = new ToolStripMenuItem();
                                usermenu.Text = pdics[pkey];
                                usermenu.Click += new EventHandler(mi_Click);
                                cmenu.Items.Add(usermenu);

                            }
                        }

                        foreach (int pkey in purldics.Keys)
                        {
                            if (purldics[pkey] != null)
                            {
                                ToolStripMenuItem urlmenu = new ToolStripMenuItem();
                                urlmenu.Text = purldics[pkey];
                                urlmenu.Click += new EventHandler(mi_Click);
                                cmenu.Items.Add(urlmenu);
                            }
                        }

                        foreach (int pkey in ptagdics.Keys)
                        {
                            if (ptagdics[pkey] != null)
                            {
                                ToolStripMenuItem tagmenu = new ToolStripMenuItem();
                                tagmenu.Text = ptagdics[pkey];
                                tagmenu.Click += new EventHandler(mi_Click);
                                cmenu.Items.Add(tagmenu);
                            }
                        }

                        // A row with its own Style is treated as coloured. The single item toggles
                        // between colouring the row and restoring it, and mi5_Click handles both.
                        if (dg.Rows[hi.Row].Style == null)
                        {
                            ToolStripMenuItem tmi = new ToolStripMenuItem();
                            tmi.Text = "行に色を付ける";
                            tmi.Click += new EventHandler(mi5_Click);
                            cmenu.Items.Add(tmi);
                        }
                        else
                        {
                            ToolStripMenuItem tmi2 = new ToolStripMenuItem();
                            tmi2.Text = "色を戻す";
                            tmi2.Click += new EventHandler(mi5_Click);
                            cmenu.Items.Add(tmi2);
                        }


                        ToolStripSeparator tss3 = new ToolStripSeparator();
                        cmenu.Items.Add(tss3);

                        ToolStripMenuItem mimore = new ToolStripMenuItem();
                        mimore.Text = "もっと読む";
                        mimore.Click += new EventHandler(mimore_Click);
                        cmenu.Items.Add(mimore);

                        ToolStripSeparator tss8 = new ToolStripSeparator();
                        cmenu.Items.Add(tss8);

                        // followItem is a form field with placeholder text. It is shown, together
                        // with its separator, only for another user's row, which is the case that
                        // starts the follow check further down.
                        followItem = new ToolStripMenuItem();
                        followItem.Text = "フォロー情報取得中...";
                        // Only another user's status gets the follow check that fills this item.
                        followItem.Available = curName != tmpName;
                        tss8.Available = followItem.Available;
                        cmenu.Items.Add(followItem);

                        // The selection is cleared and then moved to the clicked row. The copy
                        // item later sends Ctrl+C to this grid.
                        dg.Select(-1, 0);
                        dg.Select(hi.Row, -1);

                        //最後のポップメニュー
                        if (purldics.Count > 0)
                        {
                            // Offered only when at least one link was found; urlOpen_Click
                            // re-reads the row's Status itself.
                            ToolStripMenuItem urlOpen = new ToolStripMenuItem();
                            urlOpen.Text = "URLを展開する";
                            urlOpen.Click += new EventHandler(urlOpen_Click);
                            cmenu.Items.Add(urlOpen);
                        }

                        // The plugin block appears if user-menu plugins are enabled, or if links
                        // or tags were found and the matching plugin setting is on.
                        if (useMenuPluginUser || ((purldics.Count > 0 && useMenuPluginUrl) || (ptagdics.Count > 0 && useMenuPluginHash)))
                        {
                            cmenu.Items.Add(new ToolStripSeparator());

                            foreach (PluginInfo info in pluginfos)
                            {
                                // (stype | X) == X holds only when stype has no flag set outside
                                // X. A plugin combining several support flags fails all three
                                // tests. User plugins are added whether or not any name was found.
                                if (((info.stype | SupportType.Hash) == SupportType.Hash && ptagdics.Count > 0) ||
                                     ((info.stype | SupportType.Url) == SupportType.Url && purldics.Count > 0) ||
                                     ((info.stype | SupportType.User) == SupportType.User))
                                {
                                    ToolStripMenuItem pmenu = new ToolStripMenuItem();
                                    pmenu.Text = info.MenuName;
                                    // The menu Tag packs the plugin's file path and name as
                                    // "path,name"; the sub-items carry the token the plugin should
                                    // receive.
                                    pmenu.Tag = info.FilePath + "," + info.Name;

                                    if ((info.stype | SupportType.Hash) == SupportType.Hash)
                                    {
                                        foreach (int pkey in ptagdics.Keys)
                                        {
                                            if (ptagdics[pkey] != null)
                                            {
                                                ToolStripMenuItem pmitag = new ToolStripMenuItem();
                                                pmitag.Text = ptagdics[pkey];
                                                pmitag.Click += new EventHandler(hashPlugsub_Click);
                                                pmenu.DropDownItems.Add(pmitag);
                                            }
                                        }
                                    }

                                    if ((info.stype | SupportType.Url) == SupportType.Url)
                                    {
                                        foreach (int pkey in purldics.Keys)
                                        {
                                            if (purldics[pkey] != null)
                                            {
                                                ToolStripMenuItem pmiurl = new ToolStripMenuItem();
                                                pmiurl.Text = purldics[pkey];
                                                pmiurl.Click += new EventHandler(urlPlugsub_Click);
                                                pmenu.DropDownItems.Add(pmiurl);
                                            }
                                        }
                                    }

                                    // User plugins list the author first and then every other
                                    // mention. The author's own -1 entry is skipped here because
                                    // it equals "@" + tmpName.
                                    if ((info.stype | SupportType.User) == SupportType.User)
                                    {
                                        ToolStripMenuItem pmiuser = new ToolStripMenuItem();
                                        pmiuser.Text = "@" + this.tmpName;
                                        pmiuser.Click += new EventHandler(UserPlugsub_Click);
                                        pmenu.DropDownItems.Add(pmiuser);

                                        foreach (int pkey in pdics.Keys)
                                        {
                                            if (pdics[pkey] != null)
                                            {
                                                if (!pdics[pkey].Equals("@" + this.tmpName))
                                                {
                                                    ToolStripMenuItem pmiuser2 = new ToolStripMenuItem();
                                                    pmiuser2.Text = pdics[pkey];
                                                    pmiuser2.Click += new EventHandler(UserPlugsub_Click);
                                                    pmenu.DropDownItems.Add(pmiuser2);
                                                }
                                            }
                                        }

                                    }



                                    cmenu.Items.Add(pmenu);
                                }
                            }
                        }

                      
                        // Copy always comes last, after the plugin block.
                        ToolStripSeparator tss7 = new ToolStripSeparator();
                        cmenu.Items.Add(tss7);

                        ToolStripMenuItem copyButton = new ToolStripMenuItem();
                        copyButton.Text = "コピー";
                        copyButton.Click += new EventHandler(copyButton_Click);
                        cmenu.Items.Add(copyButton);

                        // 自分以外のユーザーはフォローチェック
                        if (curName != tmpName)
                        {
                            cmenu.Tag = 0;
                            // Kept in a field so the background follow check can reach this menu
                            // and update followItem after it opens. It is set before the check
                            // starts, which otherwise may find the previous menu and give up.
                            tmpStrip = cmenu;
                            // The delegate's BeginInvoke runs getFollowerCheck on a thread-pool
                            // thread and returns at once. The menu shows with the placeholder item
                            // while the check runs, and nothing here waits for its result.
                            simpleDelegate sd = new simpleDelegate(getFollowerCheck);
                            sd.BeginInvoke(null, null);
                        }

                        // The menu is placed relative to the form, using the cursor position
                        // shifted left by 5 and up by 25.
                        cmenu.Show(this, new Point((MousePosition.X - this.Left) - 5, (MousePosition.Y - this.Top) - 25));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while building the menu is written to the console only. If it
                // happens before Show, no menu appears.
                System.Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region "ポップメニューイベント"

        private void utl3_Click(object sender, EventArgs e)
        {
            // The status URL is built from the row's screen name, with any "@" removed, and the
            // row's id.
            string pstrURL = string.Format("https://twitter.com/{0}/status/{1}",
                                                                                            tmpName.Replace("@", String.Empty),
                                                                                            tmpId);
            // With no browser configured, Process.Start hands the URL to the shell's default
            // handler. Otherwise the configured program is started with the URL as its argument.
            if (settingData.openBrowser.Trim().Length == 0)
            {
                System.Diagnostics.Process.Start(pstrURL);
            }
            else
            {
                System.Diagnostics.Process.Start(settingData.openBrowser.Trim(), pstrURL);
            }
        }

        private void res2_Click(object sender, EventArgs e)
        {
            //全員に返信

            this.textBox1.Text = ((System.Windows.Forms.ToolStripMenuItem)sender).Tag.ToString() + this.textBox1.Text;
            this.replyName = tmpName;
            this.replyId = tmpId;

        }


        private void copyButton_Click(object sender, EventArgs e)
        {

            // Copy reuses the grid's keyboard handler by sending it a synthetic Ctrl+C on the grid
            // that was right-clicked.
            dataGridView1_KeyDown(tmpLine, new KeyEventArgs(Keys.C | Keys.Control));
        }

        private void urlOpen_Click(object sender, EventArgs e)
        {
            //URL展開する

            string tmp = tmpLine[tmpLineNo, "Status"].ToString();

            // Matches http/https links up to the first control, space, bracket, quote, angle
            // bracket or character from 0x7F on.
            var regex = new Regex(@"(http|https):([^\x00-\x20()""<>\x7F-\uFFFF])*");
            // Matches are found once on the original text. Each one is then replaced everywhere
            // with getRealUrl's result, and the Status cell is written after every replacement. If
            // a later lookup throws, the expansions already made stay in the row.
            MatchCollection ms = regex.Matches(tmp);

            try
            {
                foreach (System.Text.RegularExpressions.Match m in ms)
                {
                    tmp = tmp.Replace(m.Value, getRealUrl(m.Value));
                    tmpLine[tmpLineNo, "Status"] = tmp;
                }
                // IsChanged is set on success and on any failure except a timeout. After a timeout
                // the flag is left as it was.
                tmpLine[tmpLineNo, "IsChanged"] = true;
            }
            catch (WebException ex)
            {
                // 時間オーバーならもう一回
                if (ex.Status != WebExceptionStatus.Timeout)
                {
                    tmpLine[tmpLineNo, "IsChanged"] = true;
                }

            }
            catch (Exception)
            {
                tmpLine[tmpLineNo, "IsChanged"] = true;
            }
        }

        private bool CheckMute(string screenName)
        {
            // A linear, case-sensitive scan of a copy of MuteUserList that returns true on the
            // first entry whose userName equals the screen name.
            foreach (muteInfo pinfo in (muteInfo[])MuteUserList.ToArray(typeof(muteInfo)))
            {
                if (pinfo.userName == screenName)
                {
                    return true;
                }
            }

            return false;
        }

        private void mute_Click(object sender, EventArgs e)
        {
            string tmpName = this.tmpName;

            // The toggle uses the live mute list rather than the menu item's Tag. Iterating a copy
            // lets the loop remove from MuteUserList, and only the first matching entry is
            // removed.
            if (CheckMute(tmpName))
            {
                foreach (muteInfo pinfo in (muteInfo[])MuteUserList.ToArray(typeof(muteInfo)))
                {
                    if (pinfo.userName == tmpName)
                    {
                        MuteUserList.Remove(pinfo);
                        break;
                    }
                }
            }
            else
            {
                // A new entry records the row's original status text and the current local time
                // alongside the name.
                muteInfo pinfo = new muteInfo();
                pinfo.userName = tmpName;
                pinfo.lastStatus = tmpStatus;
                pinfo.muteDate = System.DateTime.Now;
                MuteUserList.Add(pinfo);
            }

            // The settings copy of the mute list is replaced with a fresh array after each change.
            // The clicked row is then removed from its grid, whether the user was muted or
            // unmuted.
            settingData.muteUserList = (muteInfo[])MuteUserList.ToArray(typeof(muteInfo));
            tmpLine.Rows.Remove(tmpLineNo);
        }

        private void removeAllDataGrid(string tmpName)
        {
            MessageBox.Show("TODO//削除ユーザーのTLを消します");
        }

        private void block_Click(object sender, EventArgs e)
        {
            string tmpName = this.tmpName;
            string pstrMessage = "ブロックしてもよろしいですか？";

            // Tag "1" comes from the unblock item and only changes the confirm text here.
            if (((ToolStripMenuItem)sender).Tag.Equals("1"))
            {
                pstrMessage = "ブロック解除してもよろしいですか？";
            }

            if (MessageBox.Show(this,
                        pstrMessage,
                        "確認",
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1) == DialogResult.OK)
            {
                // After OK, Tag "0" (the block item) passes 4 to postFromId and Tag "1" (the
                // unblock item) passes 5. Cancel sends nothing.
                if (((ToolStripMenuItem)sender).Tag.Equals("0"))
                {
                    postFromId(4, tmpName);
                }
                else
                {
                    postFromId(5, tmpName);
                }
            }
        }

        private void replyView_Click(object sender, EventArgs e)
        {
            //リプライ参照

            SearchTab replyTab = new SearchTab();
            // The new tab is used only to show the reply chain, so its search inputs, list drop
            // and auto-reload are disabled.
            SetSearchTabStatus(replyTab);

            replyTab.Text = "Reply";
            replyTab.comboBox2.SelectedIndex = -1;
            replyTab.comboBox2.Enabled = false;
            replyTab.textBox3.Enabled = false;
            replyTab.listDrop.Enabled = false;
            replyTab.autoReload.Enabled = false;

            string pstrInreplay = this.tmpLine.Rows[tmpLineNo]["InReplyToId"].ToString();

            // リプライの対象の行追加
            DataRow newDr = replyTab.tabTimeLine.NewRow();
            // The clicked row's values are copied from its bound DataRowView into a new row of the
            // tab's own table.
            newDr.ItemArray = ((DataRowView)tmpLine.Rows[tmpLineNo].DataSource).Row.ItemArray;

            // While the chain loads, the grid is bound to clearDt. It is bound to tabTimeLine only
            // after the loop finishes.
            replyTab.dataGridView3.DataSource = clearDt;
            replyTab.dataGridView3.Visible = true;

            tabControl4.TabPages.Add(replyTab);
            this.tabControl4.SelectedTab = replyTab;

            // 一旦
            newDr["InReplyToId"] = string.Empty;
            // pstrInreplay already holds the first id to fetch, so the copied row goes in with its
            // in-reply-to value blanked.
            replyTab.tabTimeLine.Rows.Add(newDr);
            // Each pass fetches one status and sets pstrInreplay to that status's reply target.
            // The loop ends when the target is empty, or when a pass leaves the id unchanged, as
            // after an empty response or an exception before the id is updated.
            while (pstrInreplay.Length > 0)
            {
                string pstrPrevReply = pstrInreplay;

                // DoEvents lets the form repaint and take input between requests, because the
                // whole chain is fetched on the UI thread.
                System.Windows.Forms.Application.DoEvents();

                string pstrResult2 = getWebTwitter(oAuthTwitter.Method.GET,
                                                    string.Format("https://api.twitter.com/1.1/statuses/show/{0}.json", pstrInreplay),
                                                    string.Empty);
                if (pstrResult2.Length > 0)
                {
                    JObject job = JObject.Parse(pstrResult2);

                    try
                    {
                        JToken tmpjToken;
                        if (job.TryGetValue("id_str", out tmpjToken))
                        {
                            ulong curId = ulong.Parse(getStringValue(job, "id_str"));

                            DataRow insRow = null;
                            try
                            {
                                insRow = replyTab.tabTimeLine.NewRow();
                            }
                            catch
                            {
                                showMessage("ここで落ちた！");
                                // Returning here leaves the tab added but its grid still bound to
                                // clearDt.
                                return;
                            }

                            insRow["IsChanged"] = false;
                            insRow["Id"] = curId.ToString();

                            // nameVisibleType 1 shows the display name, and 2 shows both. For
                            // example, display name N and screen name S give "N(S)". Any other
                            // value shows the screen name.
                            switch (settingData.nameVisibleType)
                            {
                                case 1:
                                    insRow["Name"] = getStringValue(job["user"], "name");
                                    break;
                                case 2:
                                    insRow["Name"] = getStringValue(job["user"], "name") + "(" + getStringValue(job["user"], "screen_name") + ")";
                                    break;
                                default:
                                    insRow["Name"] = getStringValue(job["user"], "screen_name");
                                    break;
                            }

                            string pstrClient = string.Empty;
                            try
                            {
                                pstrClient = getStringValue(job, "source");
                                insRow["Client"] = pstrClient;
                                // Source and protected are read in one try block. If parsing
                                // protected fails, the client is already stored and IsPrivate
                                // keeps its default.
                                insRow["IsPrivate"] = bool.Parse((getStringValue(job["user"], "protected")));
                            }
                            catch
                            {
                            }
                            insRow["ScreenName"] = getStringValue(job["user"], "screen_name");
                            insRow["IMGUrl"] = getStringValue(job["user"], "profile_image_url");
                            insRow["InReplyToId"] = getStringValue(job, "in_reply_to_status_id");

                            string pstrRetweet = string.Empty;
                            if (job.TryGetValue("retweeted_status", out tmpjToken))
                            {
                                if (settingData.retweetSourceDisp) // 表示する
                                {
                                    insRow["StatusOrigin"] = "[↩]" + getStringValue(job["retweeted_status"], "text").Replace("\t", " ");
                                    // The suffix is built from the retweeter's screen name before
                                    // ScreenName is replaced with the original author's, so the
                                    // order of these lines matters. MainForm_MouseUp offers delete
                                    // by finding this suffix.
                                    pstrRetweet = " [RT from @" + insRow["ScreenName"].ToString() + "]";
                                    switch (settingData.nameVisibleType)
                                    {
                                        case 1:
                                            insRow["Name"] = getStringValue(job["retweeted_status"]["user"], "name");
                                            break;
                                        case 2:
                                            insRow["Name"] = getStringValue(job["retweeted_status"]["user"], "name") + "(" + getStringValue(job["retweeted_status"]["user"], "screen_name") + ")";
                                            break;
                                        default:
                                            insRow["Name"] = getStringValue(job["retweeted_status"]["user"], "screen_name");
                                            break;
                                    }

                                    insRow["ScreenName"] = getStringValue(job["retweeted_status"]["user"], "screen_name");
                                    insRow["IMGUrl"] = getStringValue(job["retweeted_status"]["user"], "profile_image_url");

                                    try
                                    {
                                        pstrClient = getStringValue(job["retweeted_status"], "source");
                                        insRow["Client"] = pstrClient;
                                        insRow["IsPrivate"] = bool.Parse((getStringValue(job["retweeted_status"]["user"], "protected")));
                                        // For a shown retweet, the chain continues from the
                                        // original status's reply target, not from the retweet's.
                                        insRow["InReplyToId"] = getStringValue(job["retweeted_status"], "in_reply_to_status_id");
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    // With retweet sources hidden, the row keeps the retweeter as
                                    // author, and the text names the original author inline as
                                    // "RT[↩] @author:text".
                                    insRow["StatusOrigin"] = "RT[↩] @" +
                                                                    getStringValue(job["retweeted_status"]["user"], "screen_name") + ":" +
                                                                    getStringValue(job["retweeted_status"], "text").Replace("\t", " ");
                                }

                            }
                            else
                            {
                                insRow["StatusOrigin"] = getStringValue(job, "text").Replace("\t", " ");
                            }

                            try
                            {
                                // When t.co replacement is on, each short URL in the top-level
                                // entities is replaced by its expanded_url, if that is non-empty.
                                // Any error keeps whatever text was built before it.
                                if (settingData.chgTcoMode == true)
                                {
                                    string strText2 = insRow["StatusOrigin"].ToString();

                                    if (job["entities"]["urls"] != null)
                                    {
                                        foreach (JObject urlobj in job["entities"]["urls"].Children())
                                        {
                                            if (urlobj["url"] != null && urlobj["expanded_url"] != null)
                                            {
                                                if (((string)urlobj["expanded_url"]).Length > 0)
                                                {
                                                    strText2 =
                                                        strText2.Replace((string)urlobj["url"],
                                                        (string)urlobj["expanded_url"]);
                                                }
                                            }
                                        }
                                    }
                                    insRow["StatusOrigin"] = strText2;

                                }
                            }
                            catch (Exception)
                            {

                            }

                            if (settingData.showClientName == true)
                            {
                                // The client name is appended as " (via.X)" using getText on the
                                // source, except when the source is empty or "web". Status is
                                // StatusOrigin, then the client part, then the retweet suffix.
                                if (pstrClient.Length > 0 && pstrClient.Equals("web") == false)
                                {
                                    pstrClient = " (via." + getText(pstrClient) + ")";
                                }
                                else
                                {
                                    pstrClient = string.Empty;
                                }
                                insRow["Status"] = insRow["StatusOrigin"].ToString() + pstrClient + pstrRetweet;
                            }
                            else
                            {
                                insRow["Status"] = insRow["StatusOrigin"] + pstrRetweet;
                            }

                            try
                            {
                                // A missing or unparsable favourited value is stored as false, so
                                // the row menu always gets a non-null flag for these rows.
                                insRow["favorited"] = bool.Parse(getStringValue(job, "favorited"));
                            }
                            catch
                            {
                                insRow["favorited"] = false;
                            }


                            // The next id is taken before the time is parsed. If the parse below
                            // throws, this row is not added but the chain still moves on.
                            pstrInreplay = insRow["InReplyToId"].ToString();

                            // This format matches created_at values such as "Wed Aug 27 13:08:45
                            // +0000 2008": zz reads "+00" and the literal '00' takes the remaining
                            // minutes. An offset with non-zero minutes fails to parse and is
                            // logged by the catch below.
                            string pstrTime = "ddd MMM dd HH':'mm':'ss zz'00' yyyy";

                            insRow["Time"] = DateTime.ParseExact(
                                                                               getStringValue(job, "created_at"),
                                                                               pstrTime,
                                                                               DateTimeFormatInfo.InvariantInfo,
                                                                               DateTimeStyles.None);

                            replyTab.tabTimeLine.Rows.Add(insRow);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed status is logged and marked in the status bar. The loop then
                        // stops only if pstrInreplay was not updated.
                        statusMessage("※");
                        logWrite(ex);
                    }
                }

                if (pstrInreplay == pstrPrevReply)
                {
                    break;
                }
            }

            // Images load only after the whole chain is in the table, and then the grid is bound
            // to it.
            reloadImage(replyTab.tabTimeLine);

            replyTab.dataGridView3.DataSource = replyTab.tabTimeLine;

            //超簡易版
            bandWidth(replyTab.dataGridView3);
        }

        private void UserPlugsub_Click(object sender, System.EventArgs e)
        {
            // The clicked sub-item carries the name as its text; OpenPluginTab receives it along
            // with the support type.
            OpenPluginTab(SupportType.User, sender);
        }

        private void urlPlugsub_Click(object sender, System.EventArgs e)
        {
            // Same as the user case, with the link text from the clicked sub-item.
            OpenPluginTab(SupportType.Url, sender);
        }

        #endregion

    }
}
