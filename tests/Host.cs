using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using FTM.Data;
using Microsoft.Practices.CompositeUI;
using Shell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaModule.Tests
{
    /// <summary>
    /// The program as the host joins it (Shell's MainForm: root work item, services, MediaCommands,
    /// Module.Load, "Media_View"), on a tree the test writes, run on the UI thread all tests share.
    /// </summary>
    public sealed class Host
    {
        public const string Tree = @"<tree>
  <watermarks><watermark id='1' name='Archive' /><watermark id='2' name='Private' /></watermarks>
  <categories><category>Documents</category><category>Portraits</category><category>Weddings</category></categories>
  <people>
    <person id='1' given='John' family='Smith' sex='Male' colors='Red,#3366CC'><fact id='1' type='Birth' date='1870' place='Leeds' /></person>
    <person id='2' given='Mary' family='Jones' sex='Female'><fact id='2' type='Birth' date='1873' place='Bradford' /></person>
    <person id='3' given='Robert' family='Smith' sex='Male'><fact id='3' type='Birth' date='1900' place='Leeds' /></person>
    <person id='4' given='William' family='Brown' sex='Male' />
  </people>
  <relationships>
    <relationship id='1' primary='1' secondary='2'><child person='3' /><fact id='7' type='Marriage' date='1897' place='Leeds' /></relationship>
  </relationships>
  <sources>
    <masterSource id='1' title='1911 Census'><citation id='1' detail='Leeds, piece 26113' pid='1911-1' /></masterSource>
    <masterSource id='2' title='Parish Register'><citation id='3' detail='Baptisms 1902' /></masterSource>
  </sources>
  <media>
    <item id='1' file='media/john.png' caption='John Smith' date='1900'><description>Portrait</description><category>Portraits</category><note type='General'>Album note</note><link person='1' /></item>
    <item id='2' file='media/wedding.png' caption='Wedding' date='1897'><category>Weddings</category><link relationship='1' /><link fact='7' /></item>
    <item id='3' file='media/census.png' caption='Census page' date='1911'><category>Documents</category><link citation='1' /></item>
    <item id='4' file='media/brown.png' caption='Brown family' private='true' watermark='1'><link person='4' /></item>
    <item id='5' file='media/story.txt' caption='Memories'><link person='3' /></item>
    <item id='6' file='media/garden.png' caption='Garden'><description>Missing on purpose.</description><category>Portraits</category></item>
  </media>
</tree>";

        private readonly List<Action<Form>> dialogs = new List<Action<Form>>();
        private System.Windows.Forms.Timer timer;

        /// <summary>
        /// Every host runs on this one UI thread, kept for the whole test run: Mono's
        /// WindowsFormsSynchronizationContext posts through a control made on the first thread
        /// that used it, so continuations posted from a later thread would never run.
        /// </summary>
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> UiThread = StartUiThread();

        private static System.Collections.Concurrent.BlockingCollection<Action> StartUiThread()
        {
            var queue = new System.Collections.Concurrent.BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                foreach (Action work in queue.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return queue;
        }

        public string TreePath { get; private set; }
        public DataManager Data { get; private set; }
        public MainForm Form { get; private set; }
        public WorkItem Root => this.Form.RootWorkItem;

        /// <summary>
        /// Writes the tree and its media to a new folder, starts the program on it and runs the body
        /// on the same thread, rethrowing what the body threw.
        /// </summary>
        public static void Run(Action<Host> body, bool readOnly = false)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            UiThread.Add(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                var host = new Host();
                try
                {
                    host.Start(readOnly);
                    body(host);
                }
                catch (Exception e)
                {
                    error = e;
                }
                try
                {
                    host.timer?.Dispose();
                    host.Form?.Dispose();
                    // Dialogs a failed test left open would take the next test's answers.
                    foreach (Form left in Application.OpenForms.Cast<Form>().ToList())
                        left.Dispose();
                }
                catch (Exception e)
                {
                    // A fault while closing fails this test instead of stopping the UI thread.
                    error = error ?? e;
                }
                done.Set();
            });
            done.Wait();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        private void Start(bool readOnly)
        {
            string dir = Path.Combine(Path.GetTempPath(), "mm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "media"));
            this.TreePath = Path.Combine(dir, "tree.xml");
            File.WriteAllText(this.TreePath, Tree);
            foreach (string name in new[] { "john", "wedding", "census", "brown" })
                using (var bitmap = new Bitmap(40, 30))
                    bitmap.Save(Path.Combine(dir, "media", name + ".png"), ImageFormat.Png);
            File.WriteAllText(Path.Combine(dir, "media", "story.txt"), "Robert remembers.");
            if (readOnly)
                File.SetAttributes(this.TreePath, FileAttributes.ReadOnly);
            FTM.Shared.Settings.Default.MediaSizeInTabPanel = 2;
            this.Data = DataManager.Open(this.TreePath);
            this.Form = new MainForm(this.Data);
            this.timer = new System.Windows.Forms.Timer { Interval = 50 };
            this.timer.Tick += (s, e) => this.AnswerDialog();
            this.timer.Start();
            this.Form.Show();
            this.Pump();
        }

        /// <summary>Answers the next modal dialog that opens, in the order given.</summary>
        public void OnDialog(Action<Form> answer)
        {
            this.dialogs.Add(answer);
        }

        private void AnswerDialog()
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != this.Form && f.Modal && f.Visible);
            if (dialog == null || this.dialogs.Count == 0)
                return;
            Action<Form> answer = this.dialogs[0];
            this.dialogs.RemoveAt(0);
            answer(dialog);
        }

        /// <summary>Runs the UI queue for a while, so task continuations and posted work run.</summary>
        public void Pump(int milliseconds = 300)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            while (DateTime.Now < end);
        }

        /// <summary>Runs the UI queue until the condition holds; false after five seconds.</summary>
        public bool Until(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                this.Pump(20);
            }
            this.Pump(50);
            return true;
        }

        public void Execute(string command)
        {
            this.Root.Commands[command].Execute();
            this.Pump();
        }

        /// <summary>The first control of that type (and name) in the main window.</summary>
        public T Find<T>(string name = null) where T : Control
        {
            return All<T>(this.Form).FirstOrDefault(c => name == null || c.Name == name);
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T found)
                    yield return found;
                foreach (T inner in All<T>(child))
                    yield return inner;
            }
        }

        /// <summary>A toolbar or menu item of the main window by name, searched through the drop-downs.</summary>
        public ToolStripItem Item(string name)
        {
            return All<ToolStrip>(this.Form).SelectMany(s => Items(s.Items)).FirstOrDefault(i => i.Name == name);
        }

        private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                if (item is ToolStripDropDownItem dropDown)
                    foreach (ToolStripItem inner in Items(dropDown.DropDownItems))
                        yield return inner;
            }
        }

        /// <summary>The media element of the tree file as saved.</summary>
        public XElement Saved(int mediaId)
        {
            return XDocument.Load(this.TreePath).Descendants("item").First(e => (int)e.Attribute("id") == mediaId);
        }
    }
}
