using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorsaTec.Tests
{
    /// <summary>
    /// Runs WinForms code on one UI thread with its own message loop, answers message boxes, and
    /// reaches the form's private members.
    /// </summary>
    static class Ui
    {
        static Control marshal;
        /// <summary>Texts of the message boxes answered so far.</summary>
        public static readonly List<string> Messages = new List<string>();
        /// <summary>The answer given to the next message boxes.</summary>
        public static DialogResult Answer = DialogResult.OK;

        static void EnsureStarted()
        {
            if (marshal != null) return;
            // Each open stream holds a pool thread until its next line (a replaced one) or until
            // its server stops: enough pool threads keep them from delaying the next loads.
            ThreadPool.SetMinThreads(100, 100);
            ManualResetEvent ready = new ManualResetEvent(false);
            Control created = null;
            Thread thread = new Thread(() =>
            {
                created = new Control();
                created.CreateControl();
                IntPtr handle = created.Handle;
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 100 };
                answerer.Tick += (s, e) => AnswerMessageBoxes();
                answerer.Start();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            marshal = created;
        }

        static void AnswerMessageBoxes()
        {
            foreach (Form f in new List<Form>(Application.OpenForms.Cast()))
            {
                if (f.GetType().Name.Contains("MessageBox") && f.Visible)
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    lock (Messages) Messages.Add(text == null ? f.Text : (string)text.GetValue(f));
                    f.DialogResult = Answer;
                }
            }
        }

        static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form f in forms) yield return f;
        }

        public static void Run(Action action)
        {
            EnsureStarted();
            marshal.Invoke(action);
        }

        public static T Run<T>(Func<T> func)
        {
            EnsureStarted();
            return (T)marshal.Invoke(func);
        }

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public static void Wait(Func<bool> condition, int ms = 30000)
        {
            DateTime limit = DateTime.Now.AddMilliseconds(ms);
            while (!Run(condition))
            {
                Assert.True(DateTime.Now < limit, "timed out waiting");
                Thread.Sleep(50);
            }
        }

        public static object Get(object target, string name)
        {
            return Member(target.GetType(), name) is FieldInfo fi ? fi.GetValue(target) : ((PropertyInfo)Member(target.GetType(), name)).GetValue(target);
        }

        public static T Get<T>(object target, string name)
        {
            return (T)Get(target, name);
        }

        public static void Set(object target, string name, object value)
        {
            ((FieldInfo)Member(target.GetType(), name)).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (m.Name == name && m.GetParameters().Length == args.Length)
                {
                    try
                    {
                        return m.Invoke(target, args);
                    }
                    catch (TargetInvocationException ex)
                    {
                        throw ex.InnerException;
                    }
                }
            }
            throw new MissingMethodException(name);
        }

        static MemberInfo Member(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo[] found = t.GetMember(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (found.Length > 0) return found[0];
            }
            throw new MissingMemberException(name);
        }

        /// <summary>A fresh working folder, where the program keeps Setting.xml and its logs.</summary>
        public static string NewWorkDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "norsatec-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            return dir;
        }

        /// <summary>Creates and shows the real main window as Program.Main does.</summary>
        public static MainForm Start()
        {
            MainForm form = Run(() => { MainForm f = new MainForm(); f.Show(); return f; });
            // Without a window manager (plain Xvfb) the window is never activated: raise Activated
            // as the window manager would.
            Run(() => Call(form, "OnActivated", EventArgs.Empty));
            Wait(() => Get<bool>(form, "fstFlg") && !Get<bool>(form, "fstGet"));
            return form;
        }

        /// <summary>Closes the window, then lets go of the named mutex as the process's end would.</summary>
        public static void Close(MainForm form)
        {
            Run(() =>
            {
                form.Close();
                Mutex mutex = Get<Mutex>(form, "mutex");
                try
                {
                    while (mutex != null) mutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                }
            });
        }
    }
}
