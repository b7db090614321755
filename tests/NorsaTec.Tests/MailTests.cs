using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TwitterServer;
using Xunit;

namespace NorsaTec.Tests
{
    /// <summary>
    /// Mail notification: new rows from the user stream mailed through the SMTP stand-in.
    /// </summary>
    public class MailTests
    {
        static Setting MailSetting(Server server)
        {
            Setting s = Service.AliceSetting();
            s.smtpServer = "127.0.0.1";
            s.smtpServerPort = server.BasePort + Server.Smtp;
            s.mailSendTo = "alice@example.com";
            s.fromAddr = "norsatec@example.com";
            s.mailMargin = 0;
            return s;
        }

        /// <summary>
        /// Starts with the setting, passes the Mail page's values back into the settings by a tab
        /// switch, and waits until the start-up loads are over (both seeded mentions of alice are
        /// in) and the user stream is open: a load running beside the stream could mail a row twice.
        /// </summary>
        static MainForm Start(Server server, Setting s)
        {
            Service.Write(s);
            MainForm form = Ui.Start();
            Ui.Run(() =>
            {
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl4");
                tabs.SelectedTab = Ui.Get<TabPage>(form, "tabPage4");
                tabs.SelectedIndex = 0;
            });
            Ui.Wait(() => server.OpenStreams > 0 && Ui.Get<DataTable>(form, "timelineMn").Rows.Count >= 2 && Ui.Get<Hashtable>(form, "tokenDic").Count == 0);
            return form;
        }

        /// <summary>
        /// Each text is posted as bob through statuses/update, one request after another in the
        /// order given, with the text escaped as form data.
        /// </summary>
        static void BobPosts(params string[] texts)
        {
            foreach (string text in texts)
            {
                Service.Post(Service.BobToken, Service.BobSecret, "https://api.twitter.com/1.1/statuses/update.json", "status=" + Uri.EscapeDataString(text));
            }
        }

        /// <summary>
        /// Any waits for the text to arrive, and Single then fails if that text came in more than
        /// one mail.
        /// </summary>
        static MailRecord WaitForMail(Server server, string text)
        {
            Ui.Wait(() => server.GetMail().Any(m => m.Body.Contains(text)));
            return server.GetMail().Single(m => m.Body.Contains(text));
        }

        [Fact]
        public void AMentionIsMailedWithTheTemplatesAfterAPopLogin()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                Setting s = MailSetting(server);
                s.useMailSendMentions = true;
                s.usePopBeforeSmtp = true;
                s.popServer = "127.0.0.1";
                s.popServerPort = server.BasePort + Server.Pop;
                s.smtpUser = "alice-mail";
                s.smtpPass = "pw";
                s.mailMessageTitle = "For alice";
                s.mailMessageTemplate = "New:{0}{1}";
                s.mailMessageMentionsTemplate = "[M]{0}";
                s.mailMessageLineTemplate = "{0}|{1}|{2:HH:mm:ss};";
                MainForm form = Start(server, s);

                // The Guid makes the text unique, so both the mail and the timeline row can be
                // found by it alone.
                string text = "@alice mail me " + Guid.NewGuid().ToString("N");
                // Taken before the post, so the POP login checked below must fall between the post
                // and the mail's arrival.
                DateTime posted = DateTime.Now;
                BobPosts(text);
                MailRecord mail = WaitForMail(server, text);
                // The expected body is built from the row's own Name, Status and Time, so the test
                // does not depend on how the window formats those fields.
                DataRow row = Ui.Run(() => Ui.Get<DataTable>(form, "timelineMn").Select().Single(r => r["StatusOrigin"].Equals(text)));
                Assert.Equal("For alice", mail.Subject);
                // With one mention, the line template gives "bob|text|12:34:56;", the mentions
                // template wraps that as "[M]bob|text|12:34:56;", and the message template puts it
                // after "New:". The {1} part adds nothing here, and TrimEnd drops any trailing
                // line break from the sent body.
                Assert.Equal(string.Format("New:[M]{0}|{1}|{2:HH:mm:ss};", row["Name"], row["Status"], row["Time"]), mail.Body.TrimEnd());
                Assert.Equal("norsatec@example.com", mail.From);
                Assert.Equal("alice@example.com", mail.To);
                Assert.Contains(server.GetPopLogins(), l => l.UserName == "alice-mail" && l.Time > posted && l.Time < mail.Time);
                Ui.Close(form);
            }
        }

        [Fact]
        public void SmtpAuthSendsNothingToAServerWithoutEncryption()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                Setting s = MailSetting(server);
                s.useMailSendMentions = true;
                s.useSmtpAuth = true;
                s.smtpUser = "alice-mail";
                s.smtpPass = "pw";
                MainForm form = Start(server, s);

                BobPosts("@alice not by plain mail");
                // the failed send turns mail off
                Ui.Wait(() => !Ui.Get<CheckBox>(form, "useMnMail").Checked);
                // The empty mail list shows that nothing reached the server's mail store before
                // mail was switched off.
                Assert.Empty(server.GetMail());
                Ui.Close(form);
            }
        }

        [Fact]
        public void OnlyTimelineStatusesWithAFilterWordAreMailed()
        {
            Ui.NewWorkDir();
            using (Server server = Service.Start())
            {
                Setting s = MailSetting(server);
                s.useMailSendTimeLine = true;
                s.useMailSendTimeLineFilter = "giraffe,zebra";
                MainForm form = Start(server, s);

                // One id is shared by both posts, so the zebra text can be matched and the plain
                // text is known to be from this run.
                string id = Guid.NewGuid().ToString("N");
                BobPosts("plain hello " + id, "a zebra " + id);
                // Of the filter words "giraffe" and "zebra", only the second post contains one.
                MailRecord mail = WaitForMail(server, "a zebra " + id);
                // Rows are handled in order, so the first status has been judged by now.
                Assert.Single(server.GetMail());
                Assert.DoesNotContain("plain hello", mail.Body);
                // Timeline mail carries this heading in its body.
                Assert.Contains("-TIME LINE-", mail.Body);
                Ui.Close(form);
            }
        }
    }
}
