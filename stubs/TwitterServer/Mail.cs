// Stand-in for the service's servers (REST API, OAuth, streams, upload, URL shortener,
// version check, profile images, and mail), written for local runs and tests.
// This file runs the mail side: netDumbster's SMTP server, and a tiny POP server that only
// takes logins, for POP-before-SMTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MimeKit;
using netDumbster.smtp;

namespace TwitterServer
{
    public partial class Server
    {
        SimpleSmtpServer smtp;
        TcpListener pop;
        readonly List<PopLogin> popLogins = new List<PopLogin>();
        readonly List<MailRecord> mail = new List<MailRecord>();

        public List<PopLogin> GetPopLogins() { lock (popLogins) return popLogins.ToList(); }

        public List<MailRecord> GetMail() { lock (mail) return mail.ToList(); }

        void StartMail()
        {
            smtp = Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(BasePort + Smtp).Build();
            smtp.MessageReceived += (sender, e) => Received(e.Message);
            pop = new TcpListener(IPAddress.Loopback, BasePort + Pop);
            pop.Start();
            new Thread(PopLoop) { IsBackground = true, Name = "pop" }.Start();
        }

        void StopMail()
        {
            smtp.Stop();
            pop.Stop();
        }

        /// <summary>Keeps and prints each mail once, with its subject and text decoded.</summary>
        void Received(SmtpMessage message)
        {
            MailRecord record = new MailRecord
            {
                From = message.FromAddress.Address, To = string.Join(", ", message.ToAddresses.Select(a => a.Address)), Time = DateTime.Now,
            };
            try
            {
                MimeMessage mime = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(message.Data)));
                record.Subject = mime.Subject;
                record.Body = mime.TextBody ?? "";
            }
            catch (Exception e)
            {
                record.Subject = message.Subject;
                record.Body = "(unreadable: " + e.Message + ")\n" + message.Data;
            }
            lock (mail) mail.Add(record);
            Say("[smtp] mail from {0} to {1}\n  Subject: {2}\n  {3}", record.From, record.To, record.Subject, record.Body.TrimEnd().Replace("\n", "\n  "));
        }

        void PopLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = pop.AcceptTcpClient();
                }
                catch (Exception)
                {
                    continue;
                }
                new Thread(() => PopSession(client)) { IsBackground = true }.Start();
            }
        }

        void PopSession(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
                using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    writer.WriteLine("+OK stand-in POP ready");
                    string user = null, line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] words = line.Split(new[] { ' ' }, 2);
                        string command = words[0].ToUpperInvariant(), argument = words.Length > 1 ? words[1] : "";
                        if (command == "USER")
                        {
                            user = argument;
                            writer.WriteLine("+OK");
                        }
                        else if (command == "PASS" && user == null) writer.WriteLine("-ERR USER first");
                        else if (command == "PASS")
                        {
                            lock (popLogins) popLogins.Add(new PopLogin { UserName = user, Time = DateTime.Now });
                            Say("[pop] login {0}", user);
                            writer.WriteLine("+OK");
                        }
                        else if (command == "QUIT")
                        {
                            writer.WriteLine("+OK");
                            break;
                        }
                        else writer.WriteLine("-ERR not supported here");
                    }
                }
            }
            catch (Exception)
            {
                // The client went away in the middle.
            }
        }
    }
}
