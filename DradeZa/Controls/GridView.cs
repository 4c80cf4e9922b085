/*
 * Overlay pick list shown either over the whole form or in a given rectangle. Callers configure it
 * fluently: Reset clears rows, columns, title and all handlers, then Set(headers), Set(items),
 * Set(title) and the Set...Handler methods fill it. ShowControl then displays it with the first
 * row selected. Enter on a row hides the list and passes the first column's text and the row index
 * to the handlers, Escape hides it, and other keys go to the key-down handler. Column widths are
 * percentages of the list width, recomputed on each resize and display.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DradeZa.v2.Models;

namespace DradeZa.Controls
{
    /// <summary>
    /// Список выбора поверх формы
    /// </summary>
    public class GridView : OverlayControl
    {
        public delegate void OnHideEventHandler(object source);
        public delegate void SelectIdHandler(string id);
        public delegate void SelectIndexHandler(int index);
        public delegate void OnCloseHandler();

        public event OnHideEventHandler OnHide;

        private readonly Label labelTitle = new Label();
        private readonly ListView listView = new ListView();
        /// <summary>
        /// Source of the width percentages; it may hold more or fewer entries than there are
        /// columns.
        /// </summary>
        private List<ListHeader> headers = new List<ListHeader>();
        private KeyEventHandler keyDownHandler;
        private SelectIdHandler selectIdHandler;
        private SelectIndexHandler selectIndexHandler;
        private OnCloseHandler onCloseHandler;
        /// <summary>
        /// True only after the parameterless ShowControl, and SetParentSize resizes only in that
        /// mode.
        /// </summary>
        private bool isFullSize;

        public GridView()
        {
            labelTitle.Dock = DockStyle.Top;
            labelTitle.Height = 24;
            labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            labelTitle.ForeColor = Color.White;
            labelTitle.Font = new Font(Font, FontStyle.Bold);
            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.MultiSelect = false;
            listView.KeyDown += listView_KeyDown;
            // Percent widths depend on the client width, so they are recomputed whenever the list
            // resizes.
            listView.Resize += delegate { SetColumnWidths(); };
            // Docking takes controls from the end of the collection first, so the title is docked
            // at the top and the list fills what remains.
            Controls.Add(listView);
            Controls.Add(labelTitle);
        }

        public string Title
        {
            get { return Utils.GetText(labelTitle); }
            set { Utils.SetText(labelTitle, value); }
        }

        public bool HasSearch { get; set; }

        /// <summary>
        /// Элемент, получающий фокус после скрытия списка
        /// </summary>
        public Control CurrentControl { get; set; }

        /// <summary>
        /// Очистить список, заголовок и обработчики
        /// </summary>
        public GridView Reset()
        {
            Utils.Invoke(this, delegate
            {
                listView.Items.Clear();
                listView.Columns.Clear();
                headers = new List<ListHeader>();
                labelTitle.Text = "";
            });
            // Handlers from a previous use are dropped so they can't fire for the new rows.
            keyDownHandler = null;
            selectIdHandler = null;
            selectIndexHandler = null;
            onCloseHandler = null;
            return this;
        }

        /// <summary>
        /// Задать столбцы; ширина в процентах, 0 скрывает столбец
        /// </summary>
        public GridView Set(List<ListHeader> headers)
        {
            Utils.Invoke(this, delegate
            {
                // A null list is treated as no headers.
                this.headers = headers ?? new List<ListHeader>();
                listView.Columns.Clear();
                foreach (var header in this.headers)
                    listView.Columns.Add(header.Title);
                SetColumnWidths();
            });
            return this;
        }

        /// <summary>
        /// Задать строки
        /// </summary>
        public GridView Set(List<ListItem> items)
        {
            Utils.Invoke(this, delegate
            {
                listView.BeginUpdate();
                listView.Items.Clear();
                foreach (var item in items ?? new List<ListItem>())
                {
                    // Each value becomes a cell through ToString, and null shows as empty text.
                    // The first value is the row's Text, which Enter later reports as the id.
                    var row = new ListViewItem(item.Values.ConvertAll(v => v == null ? "" : v.ToString()).ToArray());
                    row.ForeColor = item.Color;
                    listView.Items.Add(row);
                }
                listView.EndUpdate();
                // Clearing the rows drops the selection, so a visible list gets its first row
                // selected again.
                if (Visible)
                    SelectFirstRow();
            });
            return this;
        }

        public GridView Set(string title)
        {
            Title = title;
            return this;
        }

        public GridView SetKeyDownHandler(KeyEventHandler handler)
        {
            keyDownHandler = handler;
            return this;
        }

        public GridView SetSelectIdHandler(SelectIdHandler handler)
        {
            selectIdHandler = handler;
            return this;
        }

        public GridView SetSelectIndexHandler(SelectIndexHandler handler)
        {
            selectIndexHandler = handler;
            return this;
        }

        public GridView SetOnCloseHandler(OnCloseHandler handler)
        {
            onCloseHandler = handler;
            return this;
        }

        /// <summary>
        /// Показать список на всю форму
        /// </summary>
        public GridView ShowControl()
        {
            Utils.Invoke(this, delegate
            {
                isFullSize = true;
                Location = Point.Empty;
                // The size follows ParentArea: the parent's client size, or the stored size when
                // there is no parent.
                Size = ParentArea();
                Display();
            });
            return this;
        }

        /// <summary>
        /// Показать список в заданном месте
        /// </summary>
        public GridView ShowControl(Point location, Size size)
        {
            Utils.Invoke(this, delegate
            {
                // Fixed placement, so later parent resizes leave it alone because isFullSize is
                // false.
                isFullSize = false;
                Location = location;
                Size = size;
                Display();
            });
            return this;
        }

        public void SetParentSize(Size size)
        {
            Utils.Invoke(this, delegate
            {
                parentSize = size;
                if (Visible && isFullSize)
                    Size = ParentArea();
            });
        }

        private void Display()
        {
            // The list is made visible and brought to the front before widths are set and focus is
            // given, since a hidden control can't take focus.
            Visible = true;
            BringToFront();
            // EndUpdate возвращает заголовки столбцов после скрытия (Mono)
            listView.BeginUpdate();
            SetColumnWidths();
            listView.EndUpdate();
            listView.Focus();
            SelectFirstRow();
        }

        private void SelectFirstRow()
        {
            listView.SelectedIndices.Clear();
            // With no rows the selection stays empty, so Enter later only swallows the key.
            if (listView.Items.Count == 0)
                return;
            listView.Items[0].Selected = true;
            // Focusing the row as well as selecting it makes arrow keys start from it, and
            // EnsureVisible scrolls it into view.
            listView.Items[0].Focused = true;
            listView.EnsureVisible(0);
        }

        private void SetColumnWidths()
        {
            int width = listView.ClientSize.Width;
            for (int i = 0; i < listView.Columns.Count && i < headers.Count; i++)
                listView.Columns[i].Width = width * headers[i].WidthPercent / 100;
        }

        private void HideControl()
        {
            Visible = false;
            // OnHide runs before focus goes back to CurrentControl.
            if (OnHide != null)
                OnHide(this);
            if (CurrentControl != null)
                CurrentControl.Focus();
        }

        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            // Обработчики сохраняются до вызова: они могут заново заполнить список
            var onSelectId = selectIdHandler;
            var onSelectIndex = selectIndexHandler;
            var onClose = onCloseHandler;
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    e.Handled = e.SuppressKeyPress = true;
                    // Enter with nothing selected is swallowed without hiding or calling any
                    // handler.
                    if (listView.SelectedIndices.Count == 0)
                        return;
                    int index = listView.SelectedIndices[0];
                    // The id is whatever the first column of the row shows.
                    string id = listView.Items[index].Text;
                    // Закрытие до выбора: выбор может открыть следующий список
                    HideControl();
                    // Handlers run in a fixed order: close, then id, then index. The index is the
                    // row's position in the last item list passed to Set.
                    if (onClose != null)
                        onClose();
                    if (onSelectId != null)
                        onSelectId(id);
                    if (onSelectIndex != null)
                        onSelectIndex(index);
                    break;

                case Keys.Escape:
                    e.Handled = e.SuppressKeyPress = true;
                    HideControl();
                    if (onClose != null)
                        onClose();
                    break;

                default:
                    // The handler receives this GridView as sender rather than the inner ListView.
                    if (keyDownHandler != null)
                        keyDownHandler(this, e);
                    break;
            }
        }
    }
}
