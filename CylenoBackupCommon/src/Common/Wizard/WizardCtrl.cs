using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cyleno.Backup.Common.Wizard
{
    /// <summary>
    /// A wizard: a header with the current page's title, description and an image, the list of steps
    /// on the left, the current page, and the Back, Next, Finish and Cancel buttons. Each move asks
    /// <see cref="BeforeSwitchPages"/> first, which can cancel it, and reports <see cref="AfterSwitchPages"/>.
    /// </summary>
    public class WizardCtrl : UserControl
    {
        #region -= Types =-

        /// <summary>
        /// What the button that ends the wizard reads.
        /// </summary>
        public enum EPassType
        {
            Finish,
            Ok
        }

        public class BeforeSwitchPagesEventArgs : EventArgs
        {
            public BeforeSwitchPagesEventArgs(int oldIndex, int newIndex)
            {
                OldIndex = oldIndex;
                NewIndex = newIndex;
            }

            public int OldIndex { get; private set; }
            public int NewIndex { get; private set; }

            /// <summary>
            /// Set to true to stay on the old page.
            /// </summary>
            public bool Cancel { get; set; }
        }

        public class AfterSwitchPagesEventArgs : EventArgs
        {
            public AfterSwitchPagesEventArgs(int oldIndex, int newIndex)
            {
                OldIndex = oldIndex;
                NewIndex = newIndex;
            }

            public int OldIndex { get; private set; }
            public int NewIndex { get; private set; }
        }

        /// <summary>
        /// The wizard's pages in step order; adding or removing one refreshes the wizard.
        /// </summary>
        public sealed class WizardPageCollection : Collection<WizardPage>
        {
            private readonly WizardCtrl _owner;

            internal WizardPageCollection(WizardCtrl owner)
            {
                _owner = owner;
            }

            public void AddRange(WizardPage[] pages)
            {
                foreach (WizardPage page in pages)
                    Add(page);
            }

            protected override void InsertItem(int index, WizardPage item)
            {
                base.InsertItem(index, item);
                _owner.ShowCurrentPage();
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                _owner.ShowCurrentPage();
            }
        }

        #endregion

        #region -= Fields =-

        private readonly WizardPageCollection _pages;
        private readonly Label _lblTitle = new Label();
        private readonly Label _lblDescription = new Label();
        private readonly PictureBox _pbHeader = new PictureBox();
        private readonly Panel _steps = new Panel();
        private readonly Panel _content = new Panel();
        private readonly Button _btnBack = new Button();
        private readonly Button _btnNext = new Button();
        private readonly Button _btnFinish = new Button();
        private readonly Button _btnCancel = new Button();
        private readonly Font _boldFont;

        private int _index;
        private bool _blocked;
        private bool _canPass;

        #endregion

        #region -= Constructors =-

        public WizardCtrl()
        {
            _pages = new WizardPageCollection(this);
            _boldFont = new Font(Font, FontStyle.Bold);

            Panel header = new Panel { Dock = DockStyle.Top, Height = 58, BackColor = Color.White };
            _lblTitle.Font = _boldFont;
            _lblTitle.SetBounds(12, 10, 560, 16);
            _lblDescription.SetBounds(24, 30, 540, 26);
            _pbHeader.Dock = DockStyle.Right;
            _pbHeader.Width = 64;
            _pbHeader.SizeMode = PictureBoxSizeMode.CenterImage;
            header.Controls.AddRange(new Control[] { _pbHeader, _lblTitle, _lblDescription });

            // Laid out from the right: Cancel, Finish, Next, Back.
            FlowLayoutPanel buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom, Height = 46, BackColor = SystemColors.Control,
                FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(0, 11, 6, 0)
            };
            AddButton(buttons, _btnCancel, "Cancel", 12, delegate { OnEvent(Cancel); });
            AddButton(buttons, _btnFinish, "&Finish", 6, delegate { OnEvent(Finish); });
            AddButton(buttons, _btnNext, "&Next >", 0, delegate { SwitchTo(_index + 1); });
            AddButton(buttons, _btnBack, "< &Back", 0, delegate { SwitchTo(_index - 1); });

            _steps.Dock = DockStyle.Left;
            _steps.Width = 161;
            _steps.BackColor = SystemColors.Control;
            _content.Dock = DockStyle.Fill;

            // Docking runs from the last control added to the first, so the header and the buttons
            // span the whole width and the steps and the page share what is left.
            Controls.Add(_content);
            Controls.Add(_steps);
            Controls.Add(buttons);
            Controls.Add(new Label { Dock = DockStyle.Bottom, Height = 2, BorderStyle = BorderStyle.Fixed3D });
            Controls.Add(new Label { Dock = DockStyle.Top, Height = 2, BorderStyle = BorderStyle.Fixed3D });
            Controls.Add(header);
        }

        #endregion

        #region -= Events =-

        public event EventHandler<BeforeSwitchPagesEventArgs> BeforeSwitchPages;
        public event EventHandler<AfterSwitchPagesEventArgs> AfterSwitchPages;
        public event EventHandler Finish;
        public event EventHandler Cancel;

        #endregion

        #region -= Properties =-

        public WizardPageCollection WizardPages
        {
            get { return _pages; }
        }

        public Image HeaderImage
        {
            get { return _pbHeader.Image; }
            set { _pbHeader.Image = value; }
        }

        public string NextButtonText
        {
            get { return _btnNext.Text; }
            set { _btnNext.Text = value; }
        }

        /// <summary>
        /// The help site the pages' help links are relative to; null when there is none.
        /// </summary>
        public string HelpLink { get; set; }

        /// <summary>
        /// True when the pages' advanced help links are the ones to follow.
        /// </summary>
        public bool UseAdvancedHelp { get; set; }

        #endregion

        #region -= Public methods =-

        /// <summary>
        /// Starts the wizard on its first page.
        /// </summary>
        public void Init()
        {
            _index = 0;
            _blocked = false;
            ShowCurrentPage();
        }

        public void ChangePassType(EPassType passType)
        {
            _btnFinish.Text = passType == EPassType.Ok ? "OK" : "&Finish";
        }

        /// <summary>
        /// Keeps the user on the current page: Back, Next and Finish are disabled until
        /// <see cref="UnblockOnCurrentPage"/>. Cancel stays.
        /// </summary>
        public void BlockOnCurrentPage()
        {
            BlockOnCurrentPage(false);
        }

        /// <summary>
        /// Keeps the user on the current page; with <paramref name="canPass"/> the wizard can still be
        /// finished from it.
        /// </summary>
        public void BlockOnCurrentPage(bool canPass)
        {
            _blocked = true;
            _canPass = canPass;
            UpdateButtons();
        }

        public void UnblockOnCurrentPage()
        {
            _blocked = false;
            UpdateButtons();
        }

        #endregion

        #region -= Private methods =-

        private static void AddButton(Panel panel, Button button, string text, int leftGap, EventHandler click)
        {
            button.Text = text;
            button.Size = new Size(75, 23);
            button.Margin = new Padding(leftGap, 0, 0, 0);
            button.UseVisualStyleBackColor = true;
            button.Click += click;
            panel.Controls.Add(button);
        }

        private void OnEvent(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void SwitchTo(int newIndex)
        {
            if (newIndex < 0 || newIndex >= _pages.Count)
                return;

            int oldIndex = _index;
            BeforeSwitchPagesEventArgs before = new BeforeSwitchPagesEventArgs(oldIndex, newIndex);
            EventHandler<BeforeSwitchPagesEventArgs> beforeHandler = BeforeSwitchPages;
            if (beforeHandler != null)
                beforeHandler(this, before);
            if (before.Cancel)
                return;

            _index = newIndex;
            _blocked = false;
            ShowCurrentPage();

            EventHandler<AfterSwitchPagesEventArgs> afterHandler = AfterSwitchPages;
            if (afterHandler != null)
                afterHandler(this, new AfterSwitchPagesEventArgs(oldIndex, newIndex));
        }

        private void ShowCurrentPage()
        {
            _index = Math.Max(0, Math.Min(_index, _pages.Count - 1));
            _content.Controls.Clear();
            _steps.Controls.Clear();
            for (int i = 0; i < _pages.Count; i++)
            {
                Label step = new Label { Text = _pages[i].Title, AutoEllipsis = true };
                step.SetBounds(12, 14 + i * 24, _steps.Width - 16, 18);
                if (i == _index)
                    step.Font = _boldFont;
                _steps.Controls.Add(step);
            }

            if (_pages.Count > 0)
            {
                WizardPage page = _pages[_index];
                _content.Controls.Add(page);
                _lblTitle.Text = page.Title;
                _lblDescription.Text = page.Description;
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            bool last = _index == _pages.Count - 1;
            _btnBack.Enabled = !_blocked && _index > 0;
            _btnNext.Enabled = !_blocked && !last;
            _btnFinish.Enabled = last && (!_blocked || _canPass);
        }

        #endregion
    }
}
