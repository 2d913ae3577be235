/*
 * Test helpers for driving the program's forms under Xvfb: answers the message boxes and modal
 * dialogs that the code opens, reaches private controls and handlers, and pumps the message loop
 * while an async handler finishes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace DAFTAR_AI.Tests
{
    /// <summary>
    /// While alive, records the text of every message box the code shows and answers it (Yes by
    /// default); other modal forms go to OnForm once each.
    /// </summary>
    public sealed class DialogAnswerer : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        public Func<string, DialogResult> Answer = text => DialogResult.Yes;
        public Action<Form> OnForm;
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };

        public DialogAnswerer()
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        string text = (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                        Messages.Add(text);
                        form.DialogResult = Answer(text);
                    }
                    else if (form.Modal && OnForm != null && seen.Add(form))
                    {
                        OnForm(form);
                    }
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }

    /// <summary>
    /// While alive, the synchronization context of the test thread: continuations of async
    /// handlers are queued and run by Ui.WaitUntil on this thread, as the UI message loop would run
    /// them. Mono's WindowsFormsSynchronizationContext posts to a control made on whichever thread
    /// first used it, which need not be the thread running the test.
    /// </summary>
    public sealed class TestThreadContext : SynchronizationContext, IDisposable
    {
        [ThreadStatic] internal static TestThreadContext Active;
        private readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private readonly SynchronizationContext previous = Current;

        public TestThreadContext()
        {
            // Keeps Windows Forms from putting its own context in place of this one.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Active = this;
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state) => posted.Enqueue(() => d(state));

        internal void RunPosted()
        {
            while (posted.TryDequeue(out Action action)) action();
        }

        public bool WaitUntil(Func<bool> condition) => Ui.WaitUntil(condition);

        public void Dispose()
        {
            Active = null;
            SetSynchronizationContext(previous);
        }
    }

    public static class Ui
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>Reads a private field, such as a form's control.</summary>
        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Members).GetValue(target);
        }

        /// <summary>
        /// Calls a private method, such as a click handler, with the test thread's context in place
        /// for its continuations; arguments pick the overload.
        /// </summary>
        public static object Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethods(Members)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length &&
                            m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
            if (TestThreadContext.Active == null) new TestThreadContext();
            else if (SynchronizationContext.Current != TestThreadContext.Active) SynchronizationContext.SetSynchronizationContext(TestThreadContext.Active);
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>Calls a click handler with (sender, EventArgs.Empty).</summary>
        public static void Click(object form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        /// <summary>
        /// Pumps the message loop and the test thread's queued continuations until the condition
        /// holds or the time runs out.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 30000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                TestThreadContext.Active?.RunPosted();
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
