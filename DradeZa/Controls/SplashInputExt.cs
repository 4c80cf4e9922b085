/*
 * Small popup for entering a value, centered over the parent with a bold title, an optional
 * multi-line description and a text box. Escape always hides it, while Enter hides it only when
 * IsCloseOnEnter is set. Only Enter calls the close handler with the text box, but OnHide fires in
 * both cases. Text changes are reported through OnValueChanged, and the value can be read or
 * written as a string, int or decimal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradeZa.Controls
{
    /// <summary>
    /// Всплывающий ввод числа
    /// </summary>
    public class SplashInputExt : OverlayControl
    {
        public delegate void OnCloseHandler(TextBox sender);

        public event EventHandler OnValueChanged;
        public event EventHandler OnHide;

        private readonly Label labelTitle = new Label();
        private readonly Label labelDescription = new Label();
        private readonly TextBox textBox = new TextBox();
        private OnCloseHandler onCloseHandler;
        private ushort descriptionLines;

        public SplashInputExt()
        {
            Padding = new Padding(4);
            labelTitle.Dock = labelDescription.Dock = textBox.Dock = DockStyle.Top;
            labelTitle.Height = FontHeight + 4;
            labelTitle.Font = new Font(Font, FontStyle.Bold);
            labelDescription.Visible = false;
            textBox.ForeColor = SystemColors.WindowText;
            textBox.TextChanged += delegate
            {
                // Text that becomes empty raises no event, so listeners see only non-empty text.
                if (OnValueChanged != null && textBox.Text.Length > 0)
                    OnValueChanged(textBox, EventArgs.Empty);
            };
            textBox.KeyDown += textBox_KeyDown;
            // Docking takes controls from the end of the collection first, so this reverse order
            // puts the title on top, then the description, then the text box.
            Controls.AddRange(new Control[] { textBox, labelDescription, labelTitle });
        }

        public string Title
        {
            get { return Utils.GetText(labelTitle); }
            set { Utils.SetText(labelTitle, value); }
        }

        public string Description
        {
            get { return Utils.GetText(labelDescription); }
            set { Utils.SetText(labelDescription, value); }
        }

        /// <summary>
        /// Высота описания в строках; 0 скрывает описание
        /// </summary>
        public ushort DescriptionLines
        {
            get { return descriptionLines; }
            set
            {
                descriptionLines = value;
                Utils.Invoke(this, delegate
                {
                    // The height is the line count times one measured line: 2 lines at a 15-pixel
                    // line give 30. The popup height is then rebuilt from the padding (8 with
                    // Padding 4), title, description and text box.
                    labelDescription.Height = value * TextRenderer.MeasureText("Ж", Font).Height;
                    labelDescription.Visible = value > 0;
                    Height = Padding.Vertical + labelTitle.Height + labelDescription.Height + textBox.Height;
                });
            }
        }

        public bool IsCloseOnEnter { get; set; }

        public string ValAsStr
        {
            get { return Utils.GetText(textBox); }
            set { Utils.SetText(textBox, value); }
        }

        public int ValAsInt
        {
            // Text that isn't an integer reads as 0.
            get { return Utils.StrToInt(ValAsStr); }
            set { ValAsStr = value.ToString(); }
        }

        public decimal ValAsDecimal
        {
            // Parsed in the current culture, and text that doesn't parse reads as 0.
            get { return Utils.StrToDecimal(ValAsStr); }
            set { ValAsStr = value.ToString(); }
        }

        public void SetParentSize(Size size)
        {
            Utils.Invoke(this, delegate
            {
                parentSize = size;
                // A visible popup is recentered on the new size; a hidden one is centered at the
                // next ShowControl.
                if (Visible)
                    Center();
            });
        }

        public void SetOnCloseHandler(OnCloseHandler handler)
        {
            onCloseHandler = handler;
        }

        public void ShowControl()
        {
            Utils.Invoke(this, delegate
            {
                Visible = true;
                Center();
                BringToFront();
                textBox.Focus();
                // The text is selected so the first keystroke replaces the previous value.
                textBox.SelectAll();
            });
        }

        private void Center()
        {
            Size area = Parent != null ? Parent.ClientSize : parentSize;
            // Clamped at 0 so a popup larger than the area sticks to the top-left. Example: an
            // area of 320x240 and a popup of 200x80 give (60, 80).
            Location = new Point(Math.Max((area.Width - Width) / 2, 0), Math.Max((area.Height - Height) / 2, 0));
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape, or Enter with IsCloseOnEnter set, get past this check; plain Enter
            // stays in the box.
            if (e.KeyCode != Keys.Escape && (e.KeyCode != Keys.Enter || !IsCloseOnEnter))
                return;
            e.Handled = e.SuppressKeyPress = true;
            Visible = false;
            if (e.KeyCode == Keys.Enter && onCloseHandler != null)
                onCloseHandler(textBox);
            if (OnHide != null)
                OnHide(this, EventArgs.Empty);
        }
    }
}
