/*
 * Full-parent overlay for editing one product's barcode list. SetOffering loads a copy of the
 * product's barcodes into the list view. The user types or scans a code, enters a quantity and
 * adds it, and Save or hiding hands the edited list out through events. The private barcodes list
 * and the list view rows keep the same order, one row per entry, and AddBarcode relies on that to
 * select the new row by index. Callers set the offering and then call ShowControl, and each public
 * method runs on the control's thread through Utils.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DradeZa.v2.Models.BarcodeEditor;

namespace DradeZa.Controls
{
    /// <summary>
    /// Редактор штрих-кодов продукта
    /// </summary>
    public class BarcodeEditor : OverlayControl
    {
        public delegate void OnSaveEventHandler(object sender, BarcodeEventArgs e);
        public delegate void OnHideEventHandler(object sender, BarcodeEventArgs e);

        public event OnSaveEventHandler OnSave;
        public event OnHideEventHandler OnHide;

        private readonly Label labelOffering = new Label();
        private readonly TextBox textBoxBarcode = new TextBox();
        private readonly TextBox textBoxQuantifier = new TextBox();
        private readonly Button buttonAdd = new Button();
        private readonly ListView listView = new ListView();
        private readonly Button buttonSave = new Button();
        private readonly Button buttonClose = new Button();
        /// <summary>
        /// Keeps the same order as the listView rows. SetOffering replaces this list rather than
        /// clearing it, so a list already handed out in event args is not emptied by a later
        /// SetOffering.
        /// </summary>
        private List<Barcode> barcodes = new List<Barcode>();

        public BarcodeEditor()
        {
            labelOffering.ForeColor = Color.White;
            labelOffering.Font = new Font(Font, FontStyle.Bold);
            textBoxQuantifier.Text = "1";
            buttonAdd.Text = "Добавить";
            buttonSave.Text = "Сохранить";
            buttonClose.Text = "Закрыть";
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.MultiSelect = false;
            listView.Columns.Add("Штрих-код", 160);
            listView.Columns.Add("Кол-во", 70);
            // Tracks the barcode box's focus so outside code can read it through IsTextBoxFocused.
            textBoxBarcode.GotFocus += delegate { IsTextBoxFocused = true; };
            textBoxBarcode.LostFocus += delegate { IsTextBoxFocused = false; };
            // Enter in the barcode box only moves to the quantity box and selects its text, so the
            // next typed value replaces it. The key is suppressed.
            textBoxBarcode.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.KeyCode != Keys.Enter)
                    return;
                e.Handled = e.SuppressKeyPress = true;
                Utils.Focus(textBoxQuantifier, true);
            };
            // Enter in the quantity box adds the code and quantity, the same as the Add button.
            textBoxQuantifier.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.KeyCode != Keys.Enter)
                    return;
                e.Handled = e.SuppressKeyPress = true;
                AddBarcode();
            };
            buttonAdd.Click += delegate { AddBarcode(); };
            // Save leaves the editor open; only the Close button, Escape or outside code hide it.
            buttonSave.Click += delegate
            {
                if (OnSave != null)
                    OnSave(this, CreateEventArgs());
            };
            buttonClose.Click += delegate { HideControl(); };
            Controls.AddRange(new Control[] { labelOffering, textBoxBarcode, textBoxQuantifier, buttonAdd, listView, buttonSave, buttonClose });
        }

        /// <summary>
        /// Поле штрих-кода в фокусе
        /// </summary>
        public bool IsTextBoxFocused { get; set; }

        /// <summary>
        /// Задать продукт и его штрих-коды
        /// </summary>
        public BarcodeEditor SetOffering(BarcodeOffering offering)
        {
            Utils.Invoke(this, delegate
            {
                labelOffering.Text = string.Format("{0} {1}, {2}", offering.Index, offering.Name, offering.Unit);
                // Copies the list so that added rows don't change offering.Barcodes, while the
                // Barcode objects themselves are shared. A null list starts the editor empty.
                barcodes = offering.Barcodes != null ? new List<Barcode>(offering.Barcodes) : new List<Barcode>();
                listView.Items.Clear();
                foreach (var barcode in barcodes)
                    AddRow(barcode);
                textBoxBarcode.Text = "";
                textBoxQuantifier.Text = "1";
            });
            return this;
        }

        public void ShowControl()
        {
            Utils.Invoke(this, delegate
            {
                Location = Point.Empty;
                Size = ParentArea();
                Visible = true;
                BringToFront();
                // Same empty update pair as in GridView.Display, where it brings column headers
                // back after the list was hidden.
                listView.BeginUpdate();
                listView.EndUpdate();
                textBoxBarcode.Focus();
            });
        }

        public void HideControl()
        {
            Utils.Invoke(this, delegate
            {
                Visible = false;
                if (OnHide != null)
                    OnHide(this, CreateEventArgs());
            });
        }

        public void SetParentSize(Size size)
        {
            Utils.Invoke(this, delegate
            {
                // Remembered for ParentArea when the control has no Parent. A hidden editor takes
                // the new size at the next ShowControl.
                parentSize = size;
                if (Visible)
                    Size = ParentArea();
            });
        }

        /// <summary>
        /// Отсканированный штрих-код
        /// </summary>
        public void SetBarcode(string barcode)
        {
            Utils.Invoke(this, delegate
            {
                // A scanned code lands in the barcode box and focus jumps to the quantity with its
                // text selected, so typing a number and pressing Enter adds the pair.
                textBoxBarcode.Text = barcode;
                textBoxQuantifier.Focus();
                textBoxQuantifier.SelectAll();
            });
        }

        /// <summary>
        /// Escape anywhere inside the editor hides it, which fires OnHide, and the key is reported
        /// as handled. Other keys go through normal processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData != Keys.Escape)
                return base.ProcessCmdKey(ref msg, keyData);
            HideControl();
            return true;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Widths below 200 and heights below 150 are clamped so child controls keep positive
            // sizes. Example: client 400x300 gives w=392, h=300, a barcode box 242 wide, the
            // quantity box at x=250, Add at x=310 and a list 188 high from y=74. Two 194-wide
            // buttons sit at y=266, Save at x=4 and Close at x=202.
            int w = Math.Max(ClientSize.Width - 8, 200), h = Math.Max(ClientSize.Height, 150);
            labelOffering.SetBounds(4, 4, w, 36);
            textBoxBarcode.SetBounds(4, 44, w - 150, 24);
            textBoxQuantifier.SetBounds(w - 142, 44, 56, 24);
            buttonAdd.SetBounds(w - 82, 43, 86, 26);
            listView.SetBounds(4, 74, w, h - 112);
            buttonSave.SetBounds(4, h - 34, w / 2 - 2, 30);
            buttonClose.SetBounds(w / 2 + 6, h - 34, w / 2 - 2, 30);
        }

        private void AddRow(Barcode barcode)
        {
            listView.Items.Add(new ListViewItem(new[] { barcode.Code, barcode.Quantifier.ToString() }));
        }

        private void AddBarcode()
        {
            string code = textBoxBarcode.Text.Trim();
            // Empty codes and codes already in the list are refused with an error beep. The
            // comparison is exact and case-sensitive and is done after trimming.
            if (code.Length == 0 || barcodes.Exists(b => b.Code == code))
            {
                Utils.Beep(BeepType.Error);
                return;
            }
            // A quantity that doesn't parse in the current culture, such as an empty box or "abc",
            // becomes 1. New entries carry a null ID and zero weight.
            var barcode = new Barcode(null, code, Utils.StrToDecimal(textBoxQuantifier.Text, 1), 0);
            barcodes.Add(barcode);
            AddRow(barcode);
            listView.SelectedIndices.Clear();
            // Count - 1 is the new row's index because the rows mirror the barcodes list one to
            // one.
            listView.Items[barcodes.Count - 1].Selected = true;
            listView.EnsureVisible(barcodes.Count - 1);
            // Only the code is cleared and the quantity is kept, so several codes with the same
            // quantity can be entered in a row.
            textBoxBarcode.Text = "";
            textBoxBarcode.Focus();
        }

        private BarcodeEventArgs CreateEventArgs()
        {
            // The index is -1 when no row is selected. The args carry the editor's live barcodes
            // list, not a copy.
            int index = listView.SelectedIndices.Count > 0 ? listView.SelectedIndices[0] : -1;
            return new BarcodeEventArgs { Barcodes = barcodes, SelectedIndex = index };
        }
    }
}
