using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views
{
    #region DialogForm
    /// <summary>
    /// Base of the small dialogs built in code: the content above a row with OK and Cancel.
    /// Controls carry names (buttonOK, buttonCancel, ...) so they can be found on an open form.
    /// </summary>
    internal class DialogForm : Form
    {
        protected readonly Button buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK };
        protected readonly Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };

        public DialogForm(string title, Size size)
        {
            this.Text = title;
            this.Size = size;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36, Padding = new Padding(4) };
            buttons.Controls.Add(this.buttonCancel);
            buttons.Controls.Add(this.buttonOK);
            this.Controls.Add(buttons);
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
        }

        /// <summary>
        /// Puts the content above the buttons. A docked control added later docks first, so the
        /// filling one is brought to the front.
        /// </summary>
        protected void AddContent(params Control[] edgesThenFill)
        {
            var panel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8, 8, 8, 0) };
            foreach (Control c in edgesThenFill.Reverse())
            {
                panel.Controls.Add(c);
            }
            this.Controls.Add(panel);
            panel.BringToFront();
        }
    }
    #endregion

    #region PickerForm
    /// <summary>
    /// Picks one object from a list; the text box above keeps only the entries that contain its text.
    /// </summary>
    internal class PickerForm : DialogForm
    {
        private readonly List<Entry> entries;
        private readonly TextBox filter = new TextBox { Name = "textBoxFilter", Dock = DockStyle.Top };
        private readonly ListBox list = new ListBox { Name = "listBoxItems", Dock = DockStyle.Fill, IntegralHeight = false };

        public PickerForm(string title, IEnumerable<object> items, Func<object, string> text, object selected)
            : base(title, new Size(460, 420))
        {
            this.entries = items.Select(i => new Entry { Item = i, Text = text(i) }).ToList();
            this.AddContent(this.filter, this.list);
            this.filter.TextChanged += (s, e) => this.Fill(this.SelectedItem);
            // A double-click picks the entry and closes the dialog.
            this.list.DoubleClick += (s, e) =>
            {
                if (this.list.SelectedItem != null)
                {
                    this.DialogResult = DialogResult.OK;
                }
            };
            this.list.SelectedIndexChanged += (s, e) => this.buttonOK.Enabled = this.list.SelectedItem != null;
            this.Fill(selected);
            this.buttonOK.Enabled = this.list.SelectedItem != null;
        }

        /// <summary>
        /// The picked object, or null.
        /// </summary>
        public object SelectedItem
        {
            get { return (this.list.SelectedItem as Entry)?.Item; }
        }

        private void Fill(object keep)
        {
            string text = this.filter.Text.Trim();
            this.list.BeginUpdate();
            this.list.Items.Clear();
            foreach (Entry entry in this.entries.Where(e => e.Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0))
            {
                int index = this.list.Items.Add(entry);
                if (entry.Item == keep)
                {
                    this.list.SelectedIndex = index;
                }
            }
            if (this.list.SelectedIndex < 0 && this.list.Items.Count > 0)
            {
                this.list.SelectedIndex = 0;
            }
            this.list.EndUpdate();
        }

        private sealed class Entry
        {
            public object Item;
            public string Text;

            public override string ToString()
            {
                return this.Text;
            }
        }
    }
    #endregion

    #region TextForm
    /// <summary>
    /// Edits one text: a single line (file name) or a rich text (note, kept as RTF when it came as RTF).
    /// </summary>
    internal class TextForm : DialogForm
    {
        private readonly TextBoxBase box;
        private readonly bool rtf;
        private readonly string loaded;

        public TextForm(string title, string text, bool multiline, bool readOnly)
            : base(title, multiline ? new Size(480, 360) : new Size(420, 130))
        {
            text = text ?? string.Empty;
            this.rtf = multiline && text.StartsWith(@"{\rtf", StringComparison.Ordinal);
            var rich = multiline ? new RichTextBox { Dock = DockStyle.Fill } : null;
            this.box = rich ?? (TextBoxBase)new TextBox { Dock = DockStyle.Top };
            this.box.Name = "textBoxText";
            this.box.ReadOnly = readOnly;
            if (this.rtf)
            {
                rich.Rtf = text;
            }
            else
            {
                this.box.Text = text;
            }
            this.loaded = this.box.Text;
            this.buttonOK.Enabled = !readOnly;
            this.AddContent(this.box);
            // Typing goes to the box at once and replaces its text.
            this.ActiveControl = this.box;
            this.box.SelectAll();
        }

        /// <summary>
        /// True when the user changed the text.
        /// </summary>
        public bool Changed
        {
            get { return this.box.Text != this.loaded; }
        }

        public string PlainText
        {
            get { return this.box.Text; }
        }

        /// <summary>
        /// The text to store: RTF when the text came as RTF.
        /// </summary>
        public string Value
        {
            get { return this.rtf ? ((RichTextBox)this.box).Rtf : this.box.Text; }
        }
    }
    #endregion

    #region CategoryForm
    /// <summary>
    /// Checks the categories of the media: a category that only some of them have starts
    /// indeterminate and stays as it is unless clicked. New names can be added to the list.
    /// </summary>
    internal class CategoryForm : DialogForm
    {
        private readonly CheckedListBox list = new CheckedListBox { Name = "checkedListBoxCategories", Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
        private readonly TextBox newName = new TextBox { Name = "textBoxNewCategory", Dock = DockStyle.Fill };
        private readonly Button add = new Button { Name = "buttonAddCategory", Text = "Add", Dock = DockStyle.Right };

        public CategoryForm(string title, IEnumerable<string> categories, IList<IMedia> media)
            : base(title, new Size(360, 420))
        {
            foreach (string category in categories)
            {
                int count = media.Count(m => m.Categories != null && m.Categories.Contains(category));
                this.list.Items.Add(category, count == 0 ? CheckState.Unchecked : count == media.Count ? CheckState.Checked : CheckState.Indeterminate);
            }
            var row = new Panel { Dock = DockStyle.Top, Height = this.newName.PreferredHeight + 6 };
            row.Controls.Add(this.newName);
            row.Controls.Add(this.add);
            this.AddContent(row, this.list);
            this.add.Click += (s, e) => this.AddName();
            // While a new name is typed, Enter adds it instead of closing the dialog.
            this.newName.Enter += (s, e) => this.AcceptButton = this.add;
            this.newName.Leave += (s, e) => this.AcceptButton = this.buttonOK;
        }

        /// <summary>
        /// Per category: true to give it to every media, false to take it from every media.
        /// Categories left indeterminate are not listed.
        /// </summary>
        public Dictionary<string, bool> Choice
        {
            get
            {
                return Enumerable.Range(0, this.list.Items.Count)
                    .Where(i => this.list.GetItemCheckState(i) != CheckState.Indeterminate)
                    .ToDictionary(i => (string)this.list.Items[i], i => this.list.GetItemCheckState(i) == CheckState.Checked);
            }
        }

        private void AddName()
        {
            string name = this.newName.Text.Trim();
            if (name.Length == 0)
            {
                return;
            }
            int index = this.list.Items.IndexOf(name);
            if (index < 0)
            {
                index = this.list.Items.Add(name);
            }
            this.list.SetItemChecked(index, true);
            this.newName.Clear();
        }
    }
    #endregion
}
