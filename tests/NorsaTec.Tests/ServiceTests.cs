/*
 * Runs MainForm against a local Server end to end. Each test makes a fresh working folder, starts
 * the server, optionally writes Setting.xml, then drives the form's private handlers through Ui.
 * It then waits until the grids or the server's recorded statuses and media reflect the action.
 * Bob's posts go straight to the server, so they reach alice's form only through the user stream,
 * which is how stream delivery is checked. The last test uses the OAuth client alone, with no
 * form.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using Newtonsoft.Json.Linq;
using TwitterServer;
using Xunit;

namespace NorsaTec.Tests
{
    /// <summary>
    /// The program on the service stand-in: sign-in, timelines, the user stream, posting.
    /// </summary>
    public class ServiceTests
    {
        [Fact]
        public void AddingAnAccountWithThePinPutsItInTheListAndSettingXml()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = Ui.Start();
                // button2_Click starts sign-in and leaves the request token in tmpToken. The test
                // then plays the browser by fetching the authorize page as alice and taking the
                // PIN from its h2 element.
                Ui.Run(() => Ui.Call(form, "button2_Click", null, EventArgs.Empty));
                string requestToken = Ui.Get<string>(form, "tmpToken");
                string page = new WebClient().DownloadString(server.Url(Server.Web) + "oauth/authorize?oauth_token=" + requestToken + "&user=alice");
                string pin = Regex.Match(page, "<h2 id=\"pin\">(\\d+)</h2>").Groups[1].Value;

                Ui.Run(() =>
                {
                    // Entering the PIN and calling button3_Click completes sign-in; both the combo
                    // box and curName must switch to the new account.
                    Ui.Get<TextBox>(form, "textBox2").Text = pin;
                    Ui.Call(form, "button3_Click", null, EventArgs.Empty);
                    Assert.Equal("alice", Ui.Get<ComboBox>(form, "comboBox1").Text);
                    Assert.Equal("alice", Ui.Get<string>(form, "curName"));
                });
                // Setting.xml is read only after Close, which is when it is written.
                Ui.Close(form);
                // Single fails if the account was saved twice or not at all.
                Members saved = Service.Read().memberCollection.Single();
                Assert.Equal("alice", saved.screen_name);
                Assert.Equal(Service.AliceToken, saved.token);
            }
        }

        [Fact]
        public void TimelinesShowTheSeededStatusesAndTheStreamAddsAndDeletes()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                Service.Write(Service.AliceSetting());
                MainForm form = Ui.Start();
                // Seeded statuses must appear: the home status in the first grid, the mention in
                // the second.
                Ui.Wait(() => Texts(form, "dataGridView1").Contains("Good morning! Building a shed today #diy")
                    && Texts(form, "dataGridView2").Contains("@alice which book? #books"));
                // Bob posts only after a stream is open, since his status is expected to arrive
                // through it.
                Ui.Wait(() => server.OpenStreams > 0);

                JObject posted = JObject.Parse(Service.Post(Service.BobToken, Service.BobSecret,
                    "https://api.twitter.com/1.1/statuses/update.json", "status=" + Uri.EscapeDataString("@alice news from the stream")));
                // A mention of alice must show in both the home grid and the mentions grid.
                Ui.Wait(() => Texts(form, "dataGridView1").Contains("@alice news from the stream")
                    && Texts(form, "dataGridView2").Contains("@alice news from the stream"));

                // Deletes by the id_str the server returned. The form must then drop the row and
                // keep exactly one entry in deletedStatus.
                Service.Post(Service.BobToken, Service.BobSecret,
                    "https://api.twitter.com/1.1/statuses/destroy/" + (string)posted["id_str"] + ".json", "");
                Ui.Wait(() => !Texts(form, "dataGridView1").Contains("@alice news from the stream"));
                Assert.Equal(1, Ui.Run(() => Ui.Get<DataTable>(form, "deletedStatus").Rows.Count));
                Ui.Close(form);
            }
        }

        [Fact]
        public void TheUserStreamStillArrivesAfterThreeReconnects()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                MainForm form = JobTests.Start();
                System.IO.StringWriter requests = new System.IO.StringWriter();
                // Requests are logged from here on, so the loop can count stream requests by their
                // user.json path.
                server.Log = requests;
                // each Ctrl+Q opens a new stream; a replaced one must free its connection, else the
                // third request waits for one of the two a host allows
                for (int i = 1; i <= 3; i++)
                {
                    Ui.Run(() => Ui.Call(form, "Form1_KeyDown", form, new KeyEventArgs(Keys.Control | Keys.Q)));
                    // Waits for exactly i stream requests, so each reconnect is confirmed before
                    // the next key press; after the third Ctrl+Q the log holds three.
                    Ui.Wait(() => Regex.Matches(requests.ToString(), "user\\.json").Count == i);
                }
                // A post after the last reconnect shows the newest stream still delivers.
                JobTests.Post(Service.BobToken, Service.BobSecret, "@alice after three reconnects");
                Ui.Wait(() => Texts(form, "dataGridView1").Contains("@alice after three reconnects"));
                Ui.Close(form);
            }
        }

        [Fact]
        public void PostSendsTheTextAsAReplyAndWithADroppedPicture()
        {
            string dir = Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                Service.Write(Service.AliceSetting());
                MainForm form = Ui.Start();
                Ui.Run(() =>
                {
                    TextBox box = Ui.Get<TextBox>(form, "textBox1");
                    box.Text = "plain post";
                    Ui.Call(form, "button1_Click", Ui.Get(form, "button1"), EventArgs.Empty);
                    // A successful post clears the text box.
                    Assert.Equal("", box.Text);

                    // tmpName and tmpId name the status being replied to. res_Click prefills the
                    // box, so appending gives "@bob a reply", which must be stored with
                    // InReplyToId 1003.
                    Ui.Set(form, "tmpName", "bob");
                    Ui.Set(form, "tmpId", "1003");
                    Ui.Call(form, "res_Click", null, EventArgs.Empty);
                    box.Text += "a reply";
                    Ui.Call(form, "button1_Click", Ui.Get(form, "button1"), EventArgs.Empty);
                });
                Status plain = server.GetStatuses().First(s => s.Text == "plain post");
                Assert.Equal("alice", plain.User.ScreenName);
                // A plain post carries no reply id.
                Assert.Null(plain.InReplyToId);
                Assert.Equal(1003, server.GetStatuses().First(s => s.Text == "@bob a reply").InReplyToId);

                string picture = System.IO.Path.Combine(dir, "pic.png");
                // Writes an 8x8 PNG into the working folder; dropping it must make the
                // uploadPicture preview visible.
                using (Bitmap bmp = new Bitmap(8, 8)) bmp.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
                Ui.Run(() =>
                {
                    DataObject drop = new DataObject(DataFormats.FileDrop, new[] { picture });
                    Ui.Call(form, "textBox1_DragDrop", null, new DragEventArgs(drop, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
                    Assert.True(Ui.Get<PictureBox>(form, "uploadPicture").Visible);
                    Ui.Get<TextBox>(form, "textBox1").Text = "with a picture";
                    Ui.Call(form, "button1_Click", Ui.Get(form, "button1"), EventArgs.Empty);
                });
                // The picture post is awaited rather than asserted at once. StartsWith is used
                // because the stored text can have more after the typed words.
                Ui.Wait(() => server.GetStatuses().Any(s => s.Text.StartsWith("with a picture")));
                // Exactly one media item must reach the server, byte for byte equal to the file.
                Assert.Equal(System.IO.File.ReadAllBytes(picture), server.GetMedia().Single());
                Ui.Close(form);
            }
        }

        [Fact]
        public void PicturesReachTheUploadHostAsMultipartAndAsAForm()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                Service.Write(Service.AliceSetting());
                MainForm form = Ui.Start();
                // Arbitrary binary bytes that must arrive unchanged through both upload paths.
                byte[] picture = { 0, 1, 2, 38, 61, 255, 13, 10 };
                string result;
                // PostMedia reports success through its return value and puts the response in
                // result, which becomes the assert message on failure.
                Assert.True(form.PostMedia(out result, new Dictionary<string, string> { { "status", "multipart & more" } },
                    new Dictionary<string, byte[]> { { "media[]", picture } }), result);
                Assert.Equal(picture, server.GetMedia().Single());
                // The "&" in the status must survive multipart encoding; the stored text begins
                // with the status and a space.
                Assert.StartsWith("multipart & more ", server.GetStatuses().First().Text);

                // Second path: oAuthWebRequestParams as bob with the field named media, after
                // which the server holds two media items.
                oAuthLib.oAuthTwitter client = new oAuthLib.oAuthTwitter { ConsumerKey = "key", ConsumerSecret = "secret", Token = Service.BobToken, TokenSecret = Service.BobSecret };
                client.oAuthWebRequestParams(oAuthLib.oAuthTwitter.Method.POST, "https://upload.twitter.com/1/statuses/update_with_media.json",
                    new Dictionary<string, string> { { "status", "as a form" } }, new Dictionary<string, byte[]> { { "media", picture } });
                Assert.Equal(2, server.GetMedia().Count);
                Ui.Close(form);
            }
        }

        [Fact]
        public void AStreamStoppedBeforeItsAnswerEnds()
        {
            using (Server server = Service.Start())
            {
                oAuthLib.oAuthTwitter client = new oAuthLib.oAuthTwitter { ConsumerKey = "key", ConsumerSecret = "secret", Token = Service.AliceToken, TokenSecret = Service.AliceSecret };
                BlockingCollection<int> ends = new BlockingCollection<int>();
                // OnDataOff reports how the stream ended; an explicit stop is expected to report
                // code 0.
                client.OnDataOff += (key, code, ex) => ends.Add(code);
                int end;
                client.startOAuthWebStream("https://userstream.twitter.com/1.1/user.json", "");
                // Stopping right after starting, before the answer ends, must still raise
                // OnDataOff within 10 seconds and leave Connecting false.
                client.stopOAuthWebStream();
                Assert.True(ends.TryTake(out end, 10000));
                Assert.Equal(0, end);
                Assert.False(client.Connecting);
            }
        }

        /// <summary>The status texts a grid shows.</summary>
        static string Texts(MainForm form, string grid)
        {
            C1FlexGrid g = Ui.Get<C1FlexGrid>(form, grid);
            // Row 0 is the header, so rows 1 to Count-1 are joined by newlines; callers test
            // substrings with Contains.
            return string.Join("\n", Enumerable.Range(1, g.Rows.Count - 1).Select(r => g.Rows[r]["StatusOrigin"].ToString()));
        }
    }
}
