/*
 * Runs a shipment screen. A scanned or typed task number loads a shipment task; product barcodes
 * are then scanned, checked against the quantities and moved into the shipment slot; finally the
 * shipment is executed, with an optional place count. All data work goes through the single
 * ShipmentProcessor field. Its events and its scanner callback fill the form's fields, status bar
 * and description box. processor.StoreTask and processor.Offering decide which branch a scan,
 * Enter, Escape or F3 takes. The shared page field drives paging for both lists shown in the one
 * GridView overlay.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DradeZa;
using DradeZa.v2;
using DradeZa.v2.Models;
using DradeZa.v2.Models.BarcodeEditor;
using DradeZa.v2.Models.Shipment;
using DradeZa.Controls;

namespace Shipment
{
    /// <summary>
    /// The current task and offering are kept in processor.StoreTask and processor.Offering, not on
    /// the form. The form mirrors them into its controls and keeps only the page, the original
    /// background colour and the last focused control.
    /// </summary>
    public class ShipmentForm : Form
    {
        // Обработчик объекта
        ShipmentProcessor processor = new ShipmentProcessor();
        // Номер страницы для постраничного просмотра объектов
        int page = 1;
        // Цвет фона ТСД
        Color backColor;
        // Последний сфокусированный контрол
        Control focusedControl;

        #region [Элементы формы]
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelTotalQuantity;
        /// <summary>
        /// Holds the total in base units. Editing it recomputes textBoxQuantity by division and
        /// turns the box red when the total is above what the task still needs.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxTotalQuantity;
        private System.Windows.Forms.Label labelCustomerSlotTitle;
        private System.Windows.Forms.Label labelCustomerSlot;
        private System.Windows.Forms.Label labelQuantifier;
        /// <summary>
        /// Disabled in the designer. It only shows the selected barcode's Quantifier, and every
        /// quantity calculation reads it back as the multiplier, with 1 passed to StrToDecimal as
        /// the second argument.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxQuantifier;
        private System.Windows.Forms.Label labelAccount;
        private System.Windows.Forms.Label labelQuantity;
        /// <summary>
        /// Holds the number of barcode units (packs). textBoxQuantity_TextChanged multiplies it by
        /// textBoxQuantifier to fill textBoxTotalQuantity.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxQuantity;
        private System.Windows.Forms.Label labelBarcode;
        private System.Windows.Forms.TextBox textBoxOfferingCode;
        private System.Windows.Forms.Label labelOffering;
        private System.Windows.Forms.Label labelTaskNumber;
        private System.Windows.Forms.TextBox textBoxTaskNumber;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.StatusBar statusBar;
        /// <summary>
        /// One overlay shows the task list, the product list and the barcode picker. Each use calls
        /// Reset() first and installs its own handlers, and hiding it sets page back to 1.
        /// </summary>
        private DradeZa.Controls.GridView gridView;
        /// <summary>
        /// While this overlay is visible, scans go into it (only when its text box has focus)
        /// instead of to product lookup.
        /// </summary>
        private DradeZa.Controls.BarcodeEditor barcodeEditor;
        private System.Windows.Forms.Button buttonGetCustomerSlot;
        /// <summary>
        /// Collects the place count used when stickers are requested. Closing it runs
        /// ExecuteShipment with the entered number, and hiding it restores the focus saved by
        /// BackupFocus.
        /// </summary>
        private DradeZa.Controls.SplashInputExt splashInputExtPlaceCount;
        #endregion

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public ShipmentForm()
        {
            // Инициализация данных
            backColor = this.BackColor;
            // Инициализация компонентов формы
            InitializeComponent();

            // Назначение обработчиков событий
            processor.OnError += new TaskProcessor<ShipmentTask, ShipmentOffering>.OnErrorEventHandler(processor_OnError);
            // Scanner callbacks go to scanner_OnScanCode, which routes each code by whether a task
            // is loaded and whether the barcode editor is open.
            processor.Scanner.OnScanCode += new Scanner.OnScanCodeHandler(scanner_OnScanCode);
            // The Get... callbacks further down mostly act on failure results, so loaded tasks,
            // offerings and lists reach the fields through these event handlers.
            processor.OnStoreTaskChanged += new TaskProcessor<ShipmentTask, ShipmentOffering>.StoreTaskChangedEventHandler(processor_OnStoreTaskChanged);
            processor.OnTaskStatusChanged += new TaskProcessor<ShipmentTask, ShipmentOffering>.TaskStatusChangedEventHandler(processor_OnTaskStatusChanged);
            processor.OnOfferingChanged += new TaskProcessor<ShipmentTask, ShipmentOffering>.OfferingChangedEventHandler(processor_OnOfferingChanged);
            processor.OnStoreTaskListChanged += new TaskProcessor<ShipmentTask, ShipmentOffering>.StoreTaskListChangedEventHandler(processor_OnStoreTaskListChanged);
            processor.OnOfferingsListChanged += new TaskProcessor<ShipmentTask, ShipmentOffering>.OfferingsListChangedEventHandler(processor_OnOfferingsListChanged);
            // The busy signal only colours the form here. processor.DataProcessing is what
            // scanner_OnScanCode and control_KeyDown check to ignore input while busy.
            processor.DataFetcher.OnProcessing += new DataFetcher.OnProcessingHandler(processor_OnDataProcessing);
        }

        /// <summary>
        /// Обработка события при возникновении ошибки в обработчике
        /// </summary>
        /// <param name="message">Текст ошибки</param>
        private void processor_OnError(string message)
        {
            // Processor errors get the error beep and a modal message box, raised on whichever
            // thread fired the event.
            Err(message);
        }

        /// <summary>
        /// Обработка события при возникновении обработки данных
        /// </summary>
        /// <param name="processing">Признак обработки данных</param>
        private void processor_OnDataProcessing(bool processing)
        {
            // The background colour is posted to the form's thread, so the processing signal (red
            // while busy) never waits on this handler and the colours apply in the order signalled.
            BeginInvoke(new MethodInvoker(delegate ()
            {
                // backColor was captured in the constructor before InitializeComponent, so
                // clearing the busy state brings back the form's original colour rather than
                // leaving it red.
                Utils.SetBackColor(this, processing ? Color.Red : backColor);
            }));
        }

        #region [Обработка событий сканера]
        /// <summary>
        /// Обработка события от сканера
        /// </summary>
        /// <param name="barcode">Отсканированный штрих-код</param>
        private void scanner_OnScanCode(string barcode)
        {
            // Если идёт обработка данных
            if (processor.DataProcessing)
            {
                // A scan that arrives while the processor is busy is dropped with a short beep,
                // not queued, so the operator has to scan again.
                Utils.Beep(BeepType.Short);
                return;
            }

            try
            {
                // With no task loaded, every scan is taken as a task number. It is shown in the
                // task box and looked up on a new thread, so the scanner callback returns at once.
                if (processor.StoreTask == null)
                {
                    Utils.SetText(textBoxTaskNumber, barcode);
                    new Thread(delegate ()
                    {
                        GetTaskByCode(barcode);
                    }).Start();

                    return;
                }


                // While the barcode editor is open, scans never reach product lookup. They fill
                // the editor only when its text box has focus and are discarded otherwise.
                if (barcodeEditor.IsVisible)
                {
                    if (barcodeEditor.IsTextBoxFocused)
                        barcodeEditor.SetBarcode(barcode);

                    return;
                }

                // With a task loaded and no editor open, the code goes to product lookup, which
                // first commits the quantity of any product still on screen.
                GetOfferingWithMoveToShipmentSlot(barcode);
            }
            catch (Exception ex)
            {
                // Only exceptions raised on this thread land here; the task lookup started above
                // runs on its own thread.
                Err(ex.Message);
            }
        }
        #endregion

        #region [Обработка изменения объектов]
        /// <summary>
        /// Обработка события при изменении статуса задания
        /// </summary>
        /// <param name="taskStatus">Статус задания</param>
        /// <param name="resultInfo">Объект с данными результата операции</param>
        private void processor_OnTaskStatusChanged(TaskStatus taskStatus, ResultInfo resultInfo)
        {
            // Confirmed and Closed are the only statuses acted on; any other status leaves the
            // screen as it is.
            switch (taskStatus)
            {
                case TaskStatus.Confirmed:
                    Descr("F7 - Отгрузить");
                    Stat("Задание выполнено");
                    // A confirmed task goes straight to the sticker and shipment prompt. The
                    // description also points to F7, which reopens the same prompt if it was
                    // cancelled.
                    RequestExecuteShipment();
                    break;

                case TaskStatus.Closed:
                    Warn("Задание закрыто");
                    // With the task dropped, the next scan, or Enter in the task box, looks up a
                    // task again.
                    processor.StoreTask = null;
                    break;
            }
        }

        /// <summary>
        /// Обработка события при изменении задания на отгрузку
        /// </summary>
        /// <param name="storeTask">Объект класса складского задания</param>
        /// <param name="resultInfo">Объект с данными результата операции</param>
        private void processor_OnStoreTaskChanged(ShipmentTask storeTask, ResultInfo resultInfo)
        {
            // A null task means the task was dropped. The task fields and the window title are
            // reset with the one-argument SetText overload, and the task box is enabled again for
            // the next number.
            if (storeTask == null)
            {
                Utils.SetText(textBoxTaskNumber);
                Utils.SetText(labelAccount);
                Utils.SetText(labelCustomerSlot);
                Utils.SetText(this);
                Utils.Enable(textBoxTaskNumber);
                Utils.Focus(textBoxTaskNumber);
                return;
            }

            Utils.SetText(textBoxTaskNumber, storeTask.Number);
            Utils.SetText(labelAccount, storeTask.AccountName);
            // The window title shows the invoice number while the task is loaded and is reset in
            // the null branch above.
            Utils.SetText(this, String.Format("Отгрузка по счёту: {0}", storeTask.InvoiceNumber));
            // The task box stays disabled while a task is loaded, so its number can't be edited
            // until StoreTask is set back to null.
            Utils.Enabled(textBoxTaskNumber, false);

            // The status decides what follows: Confirmed goes straight to the shipment prompt,
            // Closed drops the task, and any other status starts the slot lookups.
            switch (storeTask.Status)
            {
                case TaskStatus.Confirmed:
                    Descr("F7 - Отгрузить");
                    Stat("Задание выполнено");
                    RequestExecuteShipment();
                    break;

                case TaskStatus.Closed:
                    processor.StoreTask = null;
                    Stat("Задание закрыто");
                    return;

                default:
                    Stat("Задание - ОК");
                    // The customer slot and then the shipment slot are fetched one after the other
                    // on a new thread. Only a successful shipment slot callback enables the
                    // product barcode box.
                    new Thread(delegate ()
                    {
                        GetCustomerSlot();
                        GetShipmentSlot();
                    }).Start();

                    break;
            }
        }

        /// <summary>
        /// Обработка события при изменении списка заданий на отгрузку
        /// </summary>
        /// <param name="storeTasks">Список объектов задания</param>
        /// <param name="resultInfo">Объект с данными результата операции</param>
        private void processor_OnStoreTaskListChanged(List<ShipmentTask> storeTasks, ResultInfo resultInfo)
        {
            switch (resultInfo.OperationResult)
            {
                case OperationResult.Succes:
                    // An empty page on success undoes the page step that asked for it: page is
                    // decremented (but kept at 1 or above) and the grid is left as it was. For
                    // example, Right on page 3 asks for page 4, gets nothing, and page goes back
                    // to 3.
                    if (storeTasks == null || storeTasks.Count == 0)
                    {
                        if (--page < 1)
                            page = 1;

                        MessageBox.Show("Нет заданий для отображения");
                        return;
                    }

                    ShowTasksList(storeTasks);
                    break;

                case OperationResult.Unsuccessful:
                    Warn(resultInfo.Message);
                    // A warning clears the status text, while an error leaves an error marker in
                    // it.
                    Stat("");
                    break;

                case OperationResult.Error:
                    Err(resultInfo.Message);
                    Stat("Ошибка!");
                    break;
            }
        }

        /// <summary>
        /// Обработка события при изменении списка продуктов
        /// </summary>
        /// <param name="offerings">Список объектов продуктов</param>
        /// <param name="resultInfo">Объект с данными результата операции</param>
        private void processor_OnOfferingsListChanged(List<ShipmentOffering> offerings, ResultInfo resultInfo)
        {
            switch (resultInfo.OperationResult)
            {
                case OperationResult.Succes:
                    // Same paging rules as the task list handler above, applied to the product
                    // list.
                    if (offerings == null || offerings.Count == 0)
                    {
                        if (--page < 1)
                            page = 1;

                        MessageBox.Show("Нет продуктов для отображения");
                        return;
                    }

                    ShowOfferingsList(offerings);
                    break;

                case OperationResult.Unsuccessful:
                    Warn(resultInfo.Message);
                    Stat("");
                    break;

                case OperationResult.Error:
                    Err(resultInfo.Message);
                    Stat("Ошибка!");
                    break;
            }
        }

        /// <summary>
        /// Отобразить список заданий для отгрузки
        /// </summary>
        /// <param name="tasksList">список объектов заданий</param>
        private void ShowTasksList(List<ShipmentTask> tasksList)
        {
            try
            {
                // The status bar shows the shared page field, which is the page being displayed.
                Stat(String.Format("Задания. Страница {0}", page));

                var headers = new List<ListHeader>();
                var items = new List<ListItem>();
                // Формирование заголовков списка
                headers.Add(new ListHeader("ID", 0));
                headers.Add(new ListHeader("№", 18));
                headers.Add(new ListHeader("Счёт", 18));
                headers.Add(new ListHeader("Контрагент", 64));

                var color = Color.Black;
                foreach (var task in tasksList)
                {
                    // Row values are added in header order: ID, number, invoice, account name.
                    var item = new List<object>();
                    item.Add(task.ID);
                    item.Add(task.Number);
                    item.Add(task.InvoiceNumber);
                    item.Add(task.AccountName);
                    // Row colour follows the task status: CheckedIn is blue, CheckInReady or
                    // Verified is sky blue, Confirmed is green and any other status is black.
                    // color is reassigned on every row, so no colour carries over from the
                    // previous task.
                    switch (task.Status)
                    {
                        case TaskStatus.CheckedIn:
                            color = Color.Blue;
                            break;

                        case TaskStatus.CheckInReady:
                        case TaskStatus.Verified:
                            color = Color.SkyBlue;
                            break;

                        case TaskStatus.Confirmed:
                            color = Color.Green;
                            break;

                        default:
                            color = Color.Black;
                            break;
                    }
                    items.Add(new ListItem(item, color));
                }

                // Reset() comes before each new set of headers, items and handlers, because the
                // same grid also shows products and barcodes.
                gridView.Reset()
                    .Set(headers)
                    .Set(items)
                    .Set("Отгрузка")
                    .SetKeyDownHandler(delegate (object sender, KeyEventArgs e)
                    {
                        // Условие при котором остальные команды пропускаются
                        if (processor.DataProcessing)
                            return;

                        // Paging asks for 10 tasks per page. Left or F9 at page 1 keeps page at 1
                        // and fetches nothing. Otherwise page is moved first and then fetched, and
                        // the list handler steps it back if the new page comes back empty.
                        switch (e.KeyCode)
                        {
                            case Keys.Left:
                            case Keys.F9:
                                if (--page < 1)
                                    page = 1;
                                else
                                    processor.GetTasksList(page, 10);
                                break;

                            case Keys.Right:
                            case Keys.F10:
                                processor.GetTasksList(++page, 10);
                                break;

                            case Keys.Up:
                                break;

                            default:
                                break;
                        }
                    })
                    .SetSelectIdHandler(delegate (string id)
                    {
                        // Picking a row loads that task by its ID; GetTaskByID's callback reacts
                        // only to failures.
                        GetTaskByID(id);
                    })
                    .SetOnCloseHandler(delegate ()
                    {
                        // Closing the list clears the status bar and puts focus back on the task
                        // box for a scan or a typed number.
                        Stat();
                        Utils.Focus(textBoxTaskNumber);
                    })
                    .ShowControl();
            }
            catch (Exception ex)
            {
                Err(ex.Message);
            }
        }

        /// <summary>
        /// Отобразить список продуктов
        /// </summary>
        /// <param name="offeringsList">Список объектов продуктов</param>
        private void ShowOfferingsList(List<ShipmentOffering> offeringsList)
        {
            try
            {
                var headers = new List<ListHeader>();
                var items = new List<ListItem>();
                // Формирование заголовков списка
                headers.Add(new ListHeader("ID", 0));
                headers.Add(new ListHeader("Индекс", 22));
                headers.Add(new ListHeader("Наименование", 55));
                headers.Add(new ListHeader("З", 13));
                headers.Add(new ListHeader("Д", 13));
                headers.Add(new ListHeader("О", 13));

                var color = Color.Black;
                foreach (var offering in offeringsList)
                {
                    var item = new List<object>();
                    item.Add(offering.ID);
                    item.Add(offering.Index);
                    item.Add(offering.Name);
                    // The last three row values are InTask, OnCustomerSlot and OnShipmentSlot, in
                    // the order of the last three headers.
                    item.Add(offering.InTask);
                    item.Add(offering.OnCustomerSlot);
                    item.Add(offering.OnShipmentSlot);
                    // The colour shows progress. It is green when the shipment slot already holds
                    // the task quantity, blue when it holds part of it, and black otherwise. For
                    // example, InTask 10 gives black at 0, blue at 4 and green at 10.
                    if (offering.InTask == offering.OnShipmentSlot)
                        color = Color.Green;
                    else if (offering.OnShipmentSlot > 0 && offering.InTask > offering.OnShipmentSlot)
                        color = Color.Blue;
                    else
                        color = Color.Black;
                    items.Add(new ListItem(item, color));
                }

                gridView.Reset()
                    .Set(headers)
                    .Set(items)
                    .Set("Продукты")
                    .SetKeyDownHandler(delegate (object sender, KeyEventArgs e)
                    {
                        // Paging works as in the task list, but GetOfferingsList is passed only
                        // the page number.
                        switch (e.KeyCode)
                        {
                            case Keys.Left:
                            case Keys.F9:
                                if (--page < 1)
                                    page = 1;
                                else
                                    processor.GetOfferingsList(page);
                                break;

                            case Keys.Right:
                            case Keys.F10:
                                processor.GetOfferingsList(++page);
                                break;

                            case Keys.Up:
                                break;

                            default:
                                break;
                        }
                    })
                    .SetSelectIdHandler(delegate (string id)
                    {
                        // Picking a product loads it by ID; the callback in GetOfferingByID only
                        // updates the status bar and the description.
                        GetOfferingByID(id);
                    })
                    .SetOnCloseHandler(delegate ()
                    {
                        // Closing the product list returns focus to the product barcode box.
                        Utils.Focus(textBoxOfferingCode);
                    })
                    .ShowControl();
            }
            catch (Exception ex)
            {
                Err(ex.Message);
            }
        }

        /// <summary>
        /// Обработка события при изменении объекта продукта
        /// </summary>
        /// <param name="offering">Объект класса продукта</param>
        /// <param name="resultInfo">Объект с данными результата операции</param>
        private void processor_OnOfferingChanged(ShipmentOffering offering, ResultInfo resultInfo)
        {
            // A null offering resets the product fields, disables both quantity boxes and shows
            // the scan prompt again. The checks below also set Offering to null, which leads back
            // here whenever the processor raises this event for it.
            if (offering == null)
            {
                Utils.SetText(textBoxOfferingCode);
                Utils.SetText(labelOffering);
                Utils.SetText(textBoxQuantifier);
                Utils.SetText(textBoxQuantity);
                Utils.SetText(textBoxTotalQuantity);
                Utils.Focus(textBoxOfferingCode);
                Utils.Enabled(textBoxQuantity, false);
                Utils.Enabled(textBoxTotalQuantity, false);
                Descr("Отсканируйте продукт \r\nF3/Enter - Выбор из списка");
                Stat();
                return;
            }

            // A product whose shipment slot already holds the full task quantity is announced with
            // an info box and dropped.
            if (offering.InTask == offering.OnShipmentSlot)
            {
                Info("Продукт отсканирован в полном объёме!");
                processor.Offering = null;
                return;
            }

            // A product with nothing left on the customer slot can't be moved, so it is dropped
            // with an error.
            if (offering.OnCustomerSlot == 0)
            {
                Err("Недоступное количество на ячейке!");
                processor.Offering = null;
                return;
            }

            #region [Отображение информации о продукте]
            Stat("Продукт - ОК");
            // The quantity starts at 1 pack of the chosen barcode; the barcode branches below fill
            // the quantifier and the total.
            Utils.SetText(textBoxQuantity, 1);
            Utils.SetText(labelOffering, String.Format("{0}  [{1}]", offering.Name, offering.Unit));
            Utils.Enable(textBoxQuantity);
            Utils.Enable(textBoxTotalQuantity);
            Utils.Focus(textBoxQuantity, true);

            var info = "Доступно:\t" + offering.OnCustomerSlot.ToString() + "\r\n";
            // The second line is what is still missing, InTask − OnShipmentSlot. For example,
            // InTask 10 with OnShipmentSlot 4 shows 6, while the first line shows OnCustomerSlot
            // as it is.
            info += "Требуется:\t" + (offering.InTask - offering.OnShipmentSlot).ToString() + "\r\n";
            info += "В задании:\t" + offering.InTask.ToString() + "\r\n";
            info += "К отгрузке:\t" + offering.OnShipmentSlot.ToString() + "\r\n";
            Descr(info);
            #endregion

            // With no barcodes the editor opens so that one can be created. barcodeEditor_OnSave
            // then stores the saved list and a selected barcode on the offering.
            if (offering.Barcodes == null || offering.Barcodes.Count < 1)
            {
                EditOfferingBarcodes();
                return;
            }

            // A single barcode is applied directly, without a picker. Its Quantifier becomes both
            // the multiplier and the starting total for 1 pack.
            if (offering.Barcodes.Count == 1)
            {
                Utils.SetText(textBoxOfferingCode, offering.Barcodes[0].Code);
                Utils.SetText(textBoxQuantifier, (double)offering.Barcodes[0].Quantifier);
                Utils.SetText(textBoxTotalQuantity, (double)offering.Barcodes[0].Quantifier);
                Utils.Focus(textBoxQuantity, true);
                return;
            }

            var headers = new List<ListHeader>();
            var items = new List<ListItem>();
            headers.Add(new ListHeader("ID", 0));
            headers.Add(new ListHeader("Штрих-код", 60));
            headers.Add(new ListHeader("Количество", 40));
            foreach (var barcode in offering.Barcodes)
            {
                var item = new List<object>();
                item.Add(barcode.ID);
                item.Add(barcode.Code);
                item.Add(barcode.Quantifier);
                items.Add(new ListItem(item));
            }

            // Several barcodes open a picker placed at one fifth of the form width and one sixth
            // of its height, sized three fifths by three sixths, all with integer division. For a
            // form Size of 638 × 455 that gives (127, 75) and 381 × 225.
            gridView.Reset()
                .Set("Штрих-коды")
                .Set(headers)
                .Set(items)
                .ShowControl(new Point(Size.Width / 5, Size.Height / 6), new Size(Size.Width / 5 * 3, Size.Height / 6 * 3))
                .SetSelectIndexHandler(delegate (int i)
                {
                    // The chosen index points into offering.Barcodes, the list the picker rows
                    // were built from, and the pick is stored as processor.Offering.Barcode.
                    processor.Offering.Barcode = offering.Barcodes[i];
                    Utils.SetText(textBoxOfferingCode, offering.Barcodes[i].Code);
                    Utils.SetText(textBoxQuantifier, (double)offering.Barcodes[i].Quantifier);
                    Utils.SetText(textBoxTotalQuantity, (double)offering.Barcodes[i].Quantifier);
                    Utils.Focus(textBoxQuantity, true);
                })
                .SetOnCloseHandler(delegate ()
                {
                    // Closing the picker moves focus to the quantity box.
                    Utils.Focus(textBoxQuantity, true);
                });
        }

        /// <summary>
        /// Получить задание по объекту
        /// </summary>
        /// <param name="id">Идентификатор объекта</param>
        private void GetTaskByID(string id)
        {
            // Only failures are handled here. The task box is cleared so that a new number can be
            // entered, the message goes to the description box, and the status bar is cleared or
            // marked as an error. A success does nothing in this callback.
            processor.GetTaskByID(id, delegate (ShipmentTask storeTask, ResultInfo resultInfo)
            {
                switch (resultInfo.OperationResult)
                {
                    case OperationResult.Unsuccessful:
                        Utils.SetText(textBoxTaskNumber);
                        Warn(resultInfo.Message);
                        Stat();
                        break;

                    case OperationResult.Error:
                        Utils.SetText(textBoxTaskNumber);
                        Err(resultInfo.Message);
                        Stat("Ошибка!");
                        break;

                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Получить задание по штрих-коду
        /// </summary>
        /// <param name="taskNumber">Штрих-код задания</param>
        private void GetTaskByCode(string taskNumber)
        {
            // Same failure handling as GetTaskByID. It is called on a new thread from
            // scanner_OnScanCode and on the UI thread from Enter in the task box.
            processor.GetTaskByCode(taskNumber, delegate (ShipmentTask storeTask, ResultInfo resultInfo)
            {
                switch (resultInfo.OperationResult)
                {
                    case OperationResult.Unsuccessful:
                        Utils.SetText(textBoxTaskNumber);
                        Warn(resultInfo.Message);
                        Stat();
                        break;

                    case OperationResult.Error:
                        Utils.SetText(textBoxTaskNumber);
                        Err(resultInfo.Message);
                        Stat("Ошибка!");
                        break;

                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Получить ячейку для кладовщика по штрих-коду задания
        /// </summary>
        private void GetCustomerSlot()
        {
            // This callback acts on every result. The slot label shows the slot code, or is
            // emptied when no slot comes back, and focus moves to the product barcode box.
            processor.GetCustomerSlot(delegate (BaseSlot customerSlot, ResultInfo resultInfo)
            {
                Utils.SetText(labelCustomerSlot, customerSlot == null ? "" : customerSlot.Code);
                Utils.Focus(textBoxOfferingCode);
            });
        }

        /// <summary>
        /// Получить корзину для отгрузки
        /// </summary>
        private void GetShipmentSlot()
        {
            // Only success enables the product barcode box and shows the scan prompt. On failure
            // the box keeps its state (disabled in the designer), so products can't be typed in.
            processor.GetShipmentSlot(delegate (BaseSlot shipmentSlot, ResultInfo resultInfo)
            {
                switch (resultInfo.OperationResult)
                {
                    case OperationResult.Succes:
                        Utils.Enable(textBoxOfferingCode);
                        Utils.Focus(textBoxOfferingCode);
                        Descr("Отсканируйте продукт \r\nF3/Enter - Выбор из списка");
                        Stat("Корзина - ОК");
                        break;

                    case OperationResult.Unsuccessful:
                        Warn(resultInfo.Message);
                        break;

                    case OperationResult.Error:
                        Err(resultInfo.Message);
                        break;

                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Получить продукт по ID
        /// </summary>
        /// <param name="id">Идентификатор объекта</param>
        private void GetOfferingByID(string id)
        {
            // On failure, the result's Message goes to the description box and its Description to
            // the status bar.
            processor.GetOfferingByID(id, delegate (ShipmentOffering offering, ResultInfo resultInfo)
            {
                switch (resultInfo.OperationResult)
                {
                    case OperationResult.Succes:
                        Stat("Продукт - ОК");
                        break;

                    case OperationResult.Unsuccessful:
                        Warn(resultInfo.Message);
                        Stat(resultInfo.Description);
                        break;

                    case OperationResult.Error:
                        Err(resultInfo.Message);
                        Stat(resultInfo.Description);
                        break;

                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Положить продукт в корзину для отгрузки
        /// </summary>
        private void MoveOfferingToShipmentSlot()
        {
            try
            {
                // Moving needs a loaded product; without one the operator gets a beep and a
                // message instead.
                if (processor.Offering == null)
                {
                    Utils.Beep(BeepType.Short);
                    MessageBox.Show("Отсутствует продукт!!!");
                    return;
                }

                // The quantity in base units is packs times the barcode quantifier. It may not
                // exceed the smaller of what the task still needs and what the customer slot
                // holds. For example, InTask 10, OnShipmentSlot 4 and OnCustomerSlot 5 give max 5,
                // so 3 packs of 2 (6) are refused while 2 packs (4) pass.
                decimal quantity = Utils.StrToDecimal(Utils.GetText(textBoxQuantity)) * Utils.StrToDecimal(Utils.GetText(textBoxQuantifier), 1);
                decimal max = (decimal)(processor.Offering.InTask - processor.Offering.OnShipmentSlot);
                max = (decimal)processor.Offering.OnCustomerSlot < max ? (decimal)processor.Offering.OnCustomerSlot : max;
                if (quantity <= 0 || quantity > max)
                {
                    Utils.Beep(BeepType.Short);
                    MessageBox.Show(String.Format("Значение должно быть больше 0 и меньше/равно {0}", max), "Недопустимое количество");
                    return;
                }

                // The checked total is written into the offering just before the move call, so the
                // offering carries the validated value into it.
                processor.Offering.Quantity = Convert.ToDouble(quantity);
                processor.MoveOfferingToShipmentSlot(delegate (ResultInfo resultInfo)
                {
                    switch (resultInfo.OperationResult)
                    {
                        case OperationResult.Succes:
                            // On success the product is dropped so that the next scan starts
                            // fresh, and the status bar takes the result's Description.
                            processor.Offering = null;
                            Descr("Отсканируйте продукт \r\nF3/Enter - Выбор из списка");
                            Stat(resultInfo.Description);
                            break;

                        case OperationResult.Unsuccessful:
                            Warn(resultInfo.Message);
                            Stat(resultInfo.Description);
                            break;

                        case OperationResult.Error:
                            Err(resultInfo.Message);
                            Stat(resultInfo.Description);
                            break;

                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Err(ex.Message);
            }
        }

        /// <summary>
        /// Получить продукт по штрих-коду и положить его в корзину для отгрузки
        /// </summary>
        private void GetOfferingWithMoveToShipmentSlot(string offeringBarcode)
        {
            try
            {
                // When a product is still on screen, its entered quantity is checked with the same
                // rule as in MoveOfferingToShipmentSlot and stored on it before the new barcode is
                // sent. An invalid quantity stops the whole scan, including the new barcode.
                if (processor.Offering != null)
                {
                    decimal quantity = Utils.StrToDecimal(Utils.GetText(textBoxQuantity)) * Utils.StrToDecimal(Utils.GetText(textBoxQuantifier), 1);
                    decimal max = (decimal)(processor.Offering.InTask - processor.Offering.OnShipmentSlot);
                    max = (decimal)processor.Offering.OnCustomerSlot < max ? (decimal)processor.Offering.OnCustomerSlot : max;
                    if (quantity <= 0 || quantity > max)
                    {
                        Utils.Beep(BeepType.Short);
                        MessageBox.Show(String.Format("Значение должно быть больше 0 и меньше/равно {0}", max), "Недопустимое количество");
                        return;
                    }

                    processor.Offering.Quantity = Convert.ToDouble(quantity);
                }

                // This processor call returns its result directly instead of through a callback. A
                // null result or a success shows nothing here.
                ResultInfo resultInfo = processor.GetOfferingWithMoveToShipmentSlot(offeringBarcode);
                if (resultInfo == null)
                    return;

                switch (resultInfo.OperationResult)
                {
                    case OperationResult.Unsuccessful:
                        Warn(resultInfo.Message);
                        Stat(resultInfo.Description);
                        break;

                    case OperationResult.Error:
                        Err(resultInfo.Message);
                        Stat(resultInfo.Description);
                        break;
                }
            }
            catch (Exception ex)
            {
                Err(ex.Message);
            }
        }
        #endregion

        #region [Отображение элементов]
        /// <summary>
        /// Отобразить диалог задания количества мест для отгрузки
        /// </summary>
        public void ShowPlacesCountDialogue()
        {
            // The dialog gets the form size before each showing, the same value Form_Resize passes
            // to it.
            splashInputExtPlaceCount.SetParentSize(Size);

            var message = "Количество мест для отгрузки продукции";
            // The description gets no line for an empty text, one line up to 25 characters and two
            // beyond that. This message has 38 characters, so it gets 2.
            splashInputExtPlaceCount.DescriptionLines = message.Length > 25 ? (ushort)2 : message.Length > 0 ? (ushort)1 : (ushort)0;
            splashInputExtPlaceCount.Description = message;
            splashInputExtPlaceCount.IsCloseOnEnter = true;
            // The close handler reads the typed text as an int through Utils.StrToInt and ships
            // with that place count.
            splashInputExtPlaceCount.SetOnCloseHandler(delegate (TextBox sender)
            {
                ExecuteShipment(Utils.StrToInt(Utils.GetText(sender)));
            });
            splashInputExtPlaceCount.ShowControl();
        }


        /// <summary>
        /// Показать сообщение с подтверждением отгрузки
        /// </summary>
        public void RequestExecuteShipment()
        {
            try
            {
                Utils.Beep(BeepType.Correct);
                // The caption shows the amount from GetOnShipmentSlotAmount in the default double
                // format.
                double amount = processor.GetOnShipmentSlotAmount();
                string caption = String.Format("Отгрузка на сумму: {0}", amount);
                string messageBoxText = "Печатать наклейки?";
                // Yes asks for a place count before shipping, No ships with 0 places, and Cancel
                // does nothing. The default button is No.
                DialogResult dialogResult = MessageBox.Show(messageBoxText, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                switch (dialogResult)
                {
                    case DialogResult.Yes:
                        ShowPlacesCountDialogue();
                        break;
                    case DialogResult.No:
                        ExecuteShipment();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures here show as a warning in the description box, not as an error box.
                Warn("Ошибка в:\n RequestExecuteShipment\n" + ex.Message);
            }
        }

        /// <summary>
        /// Метод вызова отгрузки с параметром по умолчанию
        /// </summary>
        public void ExecuteShipment()
        {
            // A place count of 0 is also what the No answer in RequestExecuteShipment uses.
            ExecuteShipment(0);
        }

        /// <summary>
        /// Метод вызова отгрузки с определённым количеством мест
        /// </summary>
        /// <param name="count">Количество мест</param>
        public void ExecuteShipment(int count)
        {
            try
            {
                Utils.SetText(statusBar, "Отгрузка...");
                // The status bar shows the done text only when the processor returns true; on
                // false it keeps the in-progress text.
                if (processor.ExecuteShipment(count))
                    Utils.SetText(statusBar, "Отгружено");
            }
            catch (Exception ex)
            {
                Warn("Ошибка в:\n ExecuteShipment\n" + ex.Message);
            }
        }

        /// <summary>
        /// Редактировать штрих-коды продукта
        /// </summary>
        private void EditOfferingBarcodes()
        {
            // There is nothing to edit without a loaded product, so F4 with no product does
            // nothing.
            if (processor.Offering == null)
                return;

            // The editor gets its own BarcodeOffering, with new Barcode objects built from the
            // offering's codes. processor.Offering receives new barcodes only in
            // barcodeEditor_OnSave.
            var offering = new BarcodeOffering();
            offering.Name = processor.Offering.Name;
            offering.Index = processor.Offering.Index;
            offering.Unit = processor.Offering.Unit;
            offering.Barcodes = new List<Barcode>();
            if (processor.Offering.Barcodes != null && processor.Offering.Barcodes.Count > 0)
                processor.Offering.Barcodes.ForEach(delegate (OfferingCode b)
                {
                    offering.Barcodes.Add(new Barcode(b.ID, b.Code, b.Quantifier, b.Weight));
                });
            barcodeEditor.SetOffering(offering).ShowControl();
        }
        #endregion

        #region [Обработка событий формы]
        /// <summary>
        /// Обработка события загрузки формы
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void Form_Load(object sender, EventArgs e)
        {
            // The start prompt asks for a task. The scanner is started last, after focus is on the
            // task box.
            Descr("Отсканируйте задание \r\nF3/Enter - Список заданий");
            Stat("F1- Справка");

            Utils.Focus(textBoxTaskNumber);
            processor.Scanner.Start();
        }

        /// <summary>
        /// Обработка запроса закрытия формы
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void Form_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Closing needs a Yes; any other answer cancels the close, and the scanner keeps
                // running.
                if (DialogResult.Yes != MessageBox.Show(
                    "Вы действительно желаете выйти?", "Подтверждение",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    e.Cancel = true;
                    return;
                }

                // The scanner is stopped only once the close is confirmed.
                processor.Scanner.Terminate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Обработка события нажатия клавиши
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void control_KeyDown(object sender, KeyEventArgs e)
        {
            // Условие при котором остальные команды пропускаются
            if (processor.DataProcessing) return;

            // The focused control is recorded on every key press, so RestoreFocus can return to it
            // when the place count dialog opened through F7 hides.
            BackupFocus();
            switch (e.KeyCode)
            {
                case Keys.Return:
                    // Enter in the task box with no task loaded looks up a typed number. An empty
                    // box opens page 1 of the task list, 10 tasks per page.
                    if (textBoxTaskNumber.Equals(sender) && processor.StoreTask == null)
                    {
                        var number = Utils.GetText(textBoxTaskNumber);
                        if (!String.IsNullOrEmpty(number))
                            GetTaskByCode(number);
                        else
                        {
                            page = 1;
                            processor.GetTasksList(page, 10);
                        }

                        break;
                    }

                    // Enter in the product box sends a typed barcode through the same lookup as a
                    // scan. An empty box opens the product list from page 1.
                    if (textBoxOfferingCode.Equals(sender))
                    {
                        var barcode = Utils.GetText(textBoxOfferingCode);
                        if (!String.IsNullOrEmpty(barcode))
                        {
                            GetOfferingWithMoveToShipmentSlot(barcode);
                        }
                        else
                        {
                            page = 1;
                            processor.GetOfferingsList();
                        }

                        break;
                    }

                    // Enter in either quantity box moves the product only when both boxes have
                    // text.
                    if ((textBoxQuantity.Equals(sender) || textBoxTotalQuantity.Equals(sender)) && !String.IsNullOrEmpty(Utils.GetText(textBoxQuantity)) && !String.IsNullOrEmpty(Utils.GetText(textBoxTotalQuantity)))
                        MoveOfferingToShipmentSlot();
                    break;

                case Keys.Escape:
                    // Escape on an empty box closes the form, which still asks for confirmation in
                    // Form_Closing. The cast relies on the sender being a TextBox, as is every
                    // control wired to this handler in InitializeComponent.
                    if (this.Equals(sender) || String.IsNullOrEmpty(Utils.GetText((TextBox)sender)))
                    {
                        Close();
                        break;
                    }

                    // Escape on a box with text clears it. In the product box or the task box it
                    // also drops the current product or task.
                    if (textBoxOfferingCode.Equals(sender))
                        processor.Offering = null;

                    if (textBoxTaskNumber.Equals(sender))
                        processor.StoreTask = null;

                    Utils.SetText((TextBox)sender, "");
                    break;

                // F3 opens the task list when no task is loaded, and the product list when a task
                // is loaded but no product is. With a product loaded, only page is reset.
                case Keys.F3:
                    page = 1;
                    if (processor.StoreTask == null)
                        processor.GetTasksList(page, 10);
                    else if (processor.Offering == null)
                        processor.GetOfferingsList();
                    break;

                case Keys.F4:
                    EditOfferingBarcodes();
                    break;

                case Keys.F7:
                    RequestExecuteShipment();
                    break;

                case Keys.F1:
                    MessageBox.Show("F1 - Справка \nF3 - Просмотр продуктов\nF4 - Редактирование продукта\nF7 - Оприходование");
                    break;
            }
        }

        /// <summary>
        /// Обработка события изменения значения количества продукта
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void textBoxQuantity_TextChanged(object sender, EventArgs e)
        {
            // Only typing by the user recomputes the total. When textBoxTotalQuantity_TextChanged
            // writes into this box, this box isn't focused, so the two handlers don't set each
            // other off in a loop. For example, 2 packs with quantifier 6 set the total to 12.
            if (!(sender as Control).Focused || processor.Offering == null)
                return;

            decimal total = Utils.StrToDecimal(Utils.GetText(textBoxQuantity)) * Utils.StrToDecimal(Utils.GetText(textBoxQuantifier), 1);
            Utils.SetText(textBoxTotalQuantity, total);
            processor.Offering.Quantity = Convert.ToDouble(total);
        }

        /// <summary>
        /// Обработка события изменения значения счётного количества продуктов
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void textBoxTotalQuantity_TextChanged(object sender, EventArgs e)
        {
            if (processor.Offering == null)
                return;

            // The total turns red when it is above what the task still needs, InTask −
            // OnShipmentSlot. For example, InTask 10 with OnShipmentSlot 4 turns 7 red and leaves
            // 6 white. This runs before the focus check, so totals set by code are coloured too.
            decimal total = Utils.StrToDecimal(textBoxTotalQuantity.Text);
            decimal max = (decimal)(processor.Offering.InTask - processor.Offering.OnShipmentSlot);
            Utils.SetBackColor(textBoxTotalQuantity, total > max ? Color.Red : Color.White);

            if (!(sender as Control).Focused || processor.Offering == null)
                return;

            // When the user types a total, the packs are found by dividing by the quantifier: a
            // total of 18 with quantifier 6 gives 3.
            Utils.SetText(textBoxQuantity, total / Utils.StrToDecimal(Utils.GetText(textBoxQuantifier), 1));
            processor.Offering.Quantity = Convert.ToDouble(total);
        }

        /// <summary>
        /// Обработка события скрытия списка
        /// </summary>
        /// <param name="source">Объект, вызвавший событие</param>
        private void gridView_OnHide(object source)
        {
            // Hiding the grid sets page back to 1, so the next list opened starts from page 1.
            page = 1;
        }

        /// <summary>
        /// Обработка события вызова предупреждения
        /// </summary>
        /// <param name="msg">Текст предупреждения</param>
        private void Warn(object msg)
        {
            // The beep and the description update run on a new thread, so Warn returns at once.
            // Info and Err instead wait until their modal box is closed.
            new Thread(delegate ()
            {
                Utils.Beep(BeepType.Short);
                Descr(msg);
            }).Start();
        }

        /// <summary>
        /// Обработка события вызова информации
        /// </summary>
        /// <param name="msg">Текст сообщения</param>
        private void Info(object msg)
        {
            Utils.Beep(BeepType.Success);
            MessageBox.Show(msg.ToString());
        }

        /// <summary>
        /// Обработка события вызова ошибки
        /// </summary>
        /// <param name="msg">Текст ошибки</param>
        private void Err(object msg)
        {
            // Error beep plus a modal box. It is used for exceptions and for Error results alike.
            Utils.Beep(BeepType.Error);
            MessageBox.Show(msg.ToString());
        }

        /// <summary>
        /// Обработка события добавления описания
        /// </summary>
        private void Descr()
        {
            Utils.SetText(textBoxDescription);
        }

        /// <summary>
        /// Обработка события добавления описания
        /// </summary>
        /// <param name="msg">Дополнительная информация для отображения</param>
        private void Descr(object msg)
        {
            // msg must not be null, since ToString is called on it; the same holds for
            // Stat(object).
            Utils.SetText(textBoxDescription, msg.ToString());
        }

        /// <summary>
        /// Обработка события добавления статуса
        /// </summary>
        private void Stat()
        {
            Utils.SetText(statusBar);
        }

        /// <summary>
        /// Обработка события добавления статуса
        /// </summary>
        /// <param name="msg">Дополнительная информация для отображения</param>
        private void Stat(object msg)
        {
            Utils.SetText(statusBar, msg.ToString());
        }

        #region [Редактор штрих-кодов]
        /// <summary>
        /// Обработка события сохранения штрих-кодов продукта
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void barcodeEditor_OnSave(object sender, BarcodeEventArgs e)
        {
            try
            {
                // An empty barcode list from the editor is refused, and the editor stays open.
                if (e.Barcodes == null || e.Barcodes.Count == 0)
                {
                    MessageBox.Show("Нет данных для сохранения");
                    return;
                }

                // The saved barcodes come back from the processor. A null or empty answer leaves
                // the offering's barcodes as they were.
                var newBarcodes = processor.SaveOfferingBarcodes(processor.Offering.ID, e.Barcodes);
                if (newBarcodes == null || newBarcodes.Count == 0)
                {
                    MessageBox.Show("Не удалось подтянуть сохранённые штрих-коды");
                    return;
                }

                processor.Offering.Barcodes = newBarcodes;
                // With no barcode chosen yet, the first saved one is taken and the selection is
                // forced to index 0, so the fields below are filled and the editor hides.
                if (processor.Offering.Barcode == null)
                {
                    processor.Offering.Barcode = processor.Offering.Barcodes[0];
                    e.SelectedIndex = 0;
                }

                // A negative selection, when a barcode was already chosen, keeps the editor open
                // without changing the fields.
                if (e.SelectedIndex < 0)
                    return;

                processor.Offering.Barcode = processor.Offering.Barcodes[e.SelectedIndex];
                Utils.SetText(textBoxOfferingCode, processor.Offering.Barcode.Code);
                Utils.SetText(textBoxQuantifier, processor.Offering.Barcode.Quantifier);
                barcodeEditor.HideControl();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Сохраняет сфокусированный элемент на форме
        /// </summary>
        private void BackupFocus()
        {
            focusedControl = Utils.FindFocusedControl(this);
        }

        /// <summary>
        /// Устанавливает фокус на сохранённый сфокусированный элемент на форме
        /// </summary>
        private void RestoreFocus()
        {
            // No focus is restored when no control was recorded, for example when no key was
            // pressed before the dialog closed.
            if (focusedControl != null)
                Utils.Focus(focusedControl);
        }

        /// <summary>
        /// Обработка события закрытия редактора штрих-кодов
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void barcodeEditor_OnHide(object sender, BarcodeEventArgs e)
        {
            // After the editor closes, the operator continues with the quantity.
            Utils.Focus(textBoxQuantity, true);
        }
        #endregion

        /// <summary>
        /// Обработка события изменения положения контролов формы
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void Form_Resize(object sender, EventArgs e)
        {
            // Each overlay gets the new form Size, the same value ShowPlacesCountDialogue passes
            // before showing its dialog.
            gridView.SetParentSize(Size);
            barcodeEditor.SetParentSize(Size);
            splashInputExtPlaceCount.SetParentSize(Size);
        }

        /// <summary>
        /// Обработка события нажатия на кнопку
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void buttonGetCustomerSlot_Click(object sender, EventArgs e)
        {
            // Asks for a customer slot again for the loaded task. Unlike the request made when the
            // task loads, this one runs on the UI thread.
            GetCustomerSlot();
        }

        /// <summary>
        /// Обработка события закрытия диалога задания количества мест
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void splashInputExtPlaceCount_OnHide(object sender, EventArgs e)
        {
            RestoreFocus();
        }

        /// <summary>
        /// Обработка события изменения количества мест
        /// </summary>
        /// <param name="sender">Объект, вызвавший переход</param>
        /// <param name="e">Аргументы события</param>
        private void splashInputExtPlaceCount_OnValueChanged(object sender, EventArgs e)
        {
            int.Parse(Utils.GetText((Control)sender));
        }
        #endregion

        #region [Код конструктора формы]
        /// <summary>
        /// Освобождение используемых ресурсов
        /// </summary>
        /// <param name="disposing">Признак освобождения управляемых ресурсов</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when managed resources are being released and the
            // container exists.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация компонентов формы
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTotalQuantity = new System.Windows.Forms.Label();
            this.textBoxTotalQuantity = new System.Windows.Forms.TextBox();
            this.labelCustomerSlotTitle = new System.Windows.Forms.Label();
            this.labelCustomerSlot = new System.Windows.Forms.Label();
            this.labelQuantifier = new System.Windows.Forms.Label();
            this.textBoxQuantifier = new System.Windows.Forms.TextBox();
            this.labelAccount = new System.Windows.Forms.Label();
            this.labelQuantity = new System.Windows.Forms.Label();
            this.textBoxQuantity = new System.Windows.Forms.TextBox();
            this.labelBarcode = new System.Windows.Forms.Label();
            this.textBoxOfferingCode = new System.Windows.Forms.TextBox();
            this.labelOffering = new System.Windows.Forms.Label();
            this.labelTaskNumber = new System.Windows.Forms.Label();
            this.textBoxTaskNumber = new System.Windows.Forms.TextBox();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.buttonGetCustomerSlot = new System.Windows.Forms.Button();
            this.barcodeEditor = new DradeZa.Controls.BarcodeEditor();
            this.gridView = new DradeZa.Controls.GridView();
            this.splashInputExtPlaceCount = new DradeZa.Controls.SplashInputExt();
            this.SuspendLayout();
            // 
            // labelTotalQuantity
            // 
            this.labelTotalQuantity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTotalQuantity.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelTotalQuantity.Location = new System.Drawing.Point(180, 85);
            this.labelTotalQuantity.Name = "labelTotalQuantity";
            this.labelTotalQuantity.Size = new System.Drawing.Size(380, 16);
            this.labelTotalQuantity.Text = "Всего";
            // 
            // textBoxTotalQuantity
            // 
            this.textBoxTotalQuantity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTotalQuantity.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.textBoxTotalQuantity.Location = new System.Drawing.Point(180, 107);
            this.textBoxTotalQuantity.Name = "textBoxTotalQuantity";
            this.textBoxTotalQuantity.Size = new System.Drawing.Size(455, 24);
            this.textBoxTotalQuantity.TabIndex = 53;
            this.textBoxTotalQuantity.Text = "1";
            this.textBoxTotalQuantity.TextChanged += new System.EventHandler(this.textBoxTotalQuantity_TextChanged);
            this.textBoxTotalQuantity.KeyDown += new System.Windows.Forms.KeyEventHandler(this.control_KeyDown);
            // 
            // labelCustomerSlotTitle
            // 
            this.labelCustomerSlotTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelCustomerSlotTitle.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelCustomerSlotTitle.Location = new System.Drawing.Point(95, 17);
            this.labelCustomerSlotTitle.Name = "labelCustomerSlotTitle";
            this.labelCustomerSlotTitle.Size = new System.Drawing.Size(465, 19);
            this.labelCustomerSlotTitle.Text = "Ячейка подготовки";
            // 
            // labelCustomerSlot
            // 
            this.labelCustomerSlot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelCustomerSlot.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelCustomerSlot.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelCustomerSlot.Location = new System.Drawing.Point(95, 39);
            this.labelCustomerSlot.Name = "labelCustomerSlot";
            this.labelCustomerSlot.Size = new System.Drawing.Size(465, 20);
            // 
            // labelQuantifier
            // 
            this.labelQuantifier.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelQuantifier.Location = new System.Drawing.Point(3, 85);
            this.labelQuantifier.Name = "labelQuantifier";
            this.labelQuantifier.Size = new System.Drawing.Size(85, 19);
            this.labelQuantifier.Text = "Количество";
            // 
            // textBoxQuantifier
            // 
            this.textBoxQuantifier.Enabled = false;
            this.textBoxQuantifier.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.textBoxQuantifier.Location = new System.Drawing.Point(3, 107);
            this.textBoxQuantifier.Name = "textBoxQuantifier";
            this.textBoxQuantifier.Size = new System.Drawing.Size(83, 23);
            this.textBoxQuantifier.TabIndex = 52;
            this.textBoxQuantifier.Text = "1";
            // 
            // labelAccount
            // 
            this.labelAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAccount.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.labelAccount.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelAccount.ForeColor = System.Drawing.Color.Maroon;
            this.labelAccount.Location = new System.Drawing.Point(4, 0);
            this.labelAccount.Name = "labelAccount";
            this.labelAccount.Size = new System.Drawing.Size(631, 17);
            // 
            // labelQuantity
            // 
            this.labelQuantity.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelQuantity.Location = new System.Drawing.Point(95, 85);
            this.labelQuantity.Name = "labelQuantity";
            this.labelQuantity.Size = new System.Drawing.Size(79, 19);
            this.labelQuantity.Text = "Компл.";
            // 
            // textBoxQuantity
            // 
            this.textBoxQuantity.Enabled = false;
            this.textBoxQuantity.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.textBoxQuantity.Location = new System.Drawing.Point(95, 107);
            this.textBoxQuantity.Name = "textBoxQuantity";
            this.textBoxQuantity.Size = new System.Drawing.Size(79, 23);
            this.textBoxQuantity.TabIndex = 51;
            this.textBoxQuantity.Text = "1";
            this.textBoxQuantity.TextChanged += new System.EventHandler(this.textBoxQuantity_TextChanged);
            this.textBoxQuantity.KeyDown += new System.Windows.Forms.KeyEventHandler(this.control_KeyDown);
            // 
            // labelBarcode
            // 
            this.labelBarcode.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelBarcode.Location = new System.Drawing.Point(3, 65);
            this.labelBarcode.Name = "labelBarcode";
            this.labelBarcode.Size = new System.Drawing.Size(85, 19);
            this.labelBarcode.Text = "Штрих-код продукта";
            // 
            // textBoxOfferingCode
            // 
            this.textBoxOfferingCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxOfferingCode.Enabled = false;
            this.textBoxOfferingCode.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.textBoxOfferingCode.Location = new System.Drawing.Point(94, 62);
            this.textBoxOfferingCode.Name = "textBoxOfferingCode";
            this.textBoxOfferingCode.Size = new System.Drawing.Size(466, 23);
            this.textBoxOfferingCode.TabIndex = 50;
            this.textBoxOfferingCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.control_KeyDown);
            // 
            // labelOffering
            // 
            this.labelOffering.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelOffering.BackColor = System.Drawing.SystemColors.ControlLight;
            this.labelOffering.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelOffering.ForeColor = System.Drawing.Color.Maroon;
            this.labelOffering.Location = new System.Drawing.Point(2, 133);
            this.labelOffering.Name = "labelOffering";
            this.labelOffering.Size = new System.Drawing.Size(633, 40);
            // 
            // labelTaskNumber
            // 
            this.labelTaskNumber.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelTaskNumber.Location = new System.Drawing.Point(3, 17);
            this.labelTaskNumber.Name = "labelTaskNumber";
            this.labelTaskNumber.Size = new System.Drawing.Size(86, 19);
            this.labelTaskNumber.Text = "№задания";
            // 
            // textBoxTaskNumber
            // 
            this.textBoxTaskNumber.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.textBoxTaskNumber.Location = new System.Drawing.Point(3, 39);
            this.textBoxTaskNumber.Name = "textBoxTaskNumber";
            this.textBoxTaskNumber.Size = new System.Drawing.Size(85, 23);
            this.textBoxTaskNumber.TabIndex = 49;
            this.textBoxTaskNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.control_KeyDown);
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDescription.BackColor = System.Drawing.SystemColors.Info;
            this.textBoxDescription.Location = new System.Drawing.Point(1, 175);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxDescription.Size = new System.Drawing.Size(637, 260);
            this.textBoxDescription.TabIndex = 62;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 431);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(638, 24);
            // 
            // buttonGetCustomerSlot
            // 
            this.buttonGetCustomerSlot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGetCustomerSlot.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.buttonGetCustomerSlot.Location = new System.Drawing.Point(566, 20);
            this.buttonGetCustomerSlot.Name = "buttonGetCustomerSlot";
            this.buttonGetCustomerSlot.Size = new System.Drawing.Size(69, 65);
            this.buttonGetCustomerSlot.TabIndex = 86;
            this.buttonGetCustomerSlot.Text = "Следущая\r\nячейка";
            this.buttonGetCustomerSlot.Click += new System.EventHandler(this.buttonGetCustomerSlot_Click);
            // 
            // barcodeEditor
            // 
            this.barcodeEditor.BackColor = System.Drawing.Color.DodgerBlue;
            this.barcodeEditor.IsTextBoxFocused = false;
            this.barcodeEditor.IsVisible = false;
            this.barcodeEditor.Location = new System.Drawing.Point(219, 196);
            this.barcodeEditor.Name = "barcodeEditor";
            this.barcodeEditor.Size = new System.Drawing.Size(271, 200);
            this.barcodeEditor.TabIndex = 75;
            this.barcodeEditor.Visible = false;
            this.barcodeEditor.OnSave += new DradeZa.Controls.BarcodeEditor.OnSaveEventHandler(this.barcodeEditor_OnSave);
            this.barcodeEditor.OnHide += new DradeZa.Controls.BarcodeEditor.OnHideEventHandler(this.barcodeEditor_OnHide);
            // 
            // gridView
            // 
            this.gridView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.gridView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.gridView.CurrentControl = null;
            this.gridView.HasSearch = false;
            this.gridView.Location = new System.Drawing.Point(17, 196);
            this.gridView.Name = "gridView";
            this.gridView.Size = new System.Drawing.Size(175, 131);
            this.gridView.TabIndex = 64;
            this.gridView.Title = "";
            this.gridView.Visible = false;
            this.gridView.OnHide += new DradeZa.Controls.GridView.OnHideEventHandler(this.gridView_OnHide);
            // 
            // splashInputExtPlaceCount
            // 
            this.splashInputExtPlaceCount.BackColor = System.Drawing.Color.Crimson;
            this.splashInputExtPlaceCount.Description = "";
            this.splashInputExtPlaceCount.DescriptionLines = ((ushort)(0));
            this.splashInputExtPlaceCount.ForeColor = System.Drawing.Color.Cornsilk;
            this.splashInputExtPlaceCount.IsCloseOnEnter = false;
            this.splashInputExtPlaceCount.IsVisible = false;
            this.splashInputExtPlaceCount.Location = new System.Drawing.Point(17, 346);
            this.splashInputExtPlaceCount.Name = "splashInputExtPlaceCount";
            this.splashInputExtPlaceCount.Size = new System.Drawing.Size(175, 50);
            this.splashInputExtPlaceCount.TabIndex = 97;
            this.splashInputExtPlaceCount.Title = "Количество мест";
            this.splashInputExtPlaceCount.ValAsDecimal = new decimal(new int[] { 1, 0, 0, 0 });
            this.splashInputExtPlaceCount.ValAsInt = 1;
            this.splashInputExtPlaceCount.ValAsStr = "1";
            this.splashInputExtPlaceCount.Visible = false;
            this.splashInputExtPlaceCount.OnValueChanged += new System.EventHandler(this.splashInputExtPlaceCount_OnValueChanged);
            this.splashInputExtPlaceCount.OnHide += new System.EventHandler(this.splashInputExtPlaceCount_OnHide);
            // 
            // ShipmentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.splashInputExtPlaceCount);
            this.Controls.Add(this.buttonGetCustomerSlot);
            this.Controls.Add(this.barcodeEditor);
            this.Controls.Add(this.gridView);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.labelTotalQuantity);
            this.Controls.Add(this.textBoxTotalQuantity);
            this.Controls.Add(this.labelCustomerSlotTitle);
            this.Controls.Add(this.labelCustomerSlot);
            this.Controls.Add(this.labelQuantifier);
            this.Controls.Add(this.textBoxQuantifier);
            this.Controls.Add(this.labelAccount);
            this.Controls.Add(this.labelQuantity);
            this.Controls.Add(this.textBoxQuantity);
            this.Controls.Add(this.labelBarcode);
            this.Controls.Add(this.textBoxOfferingCode);
            this.Controls.Add(this.labelOffering);
            this.Controls.Add(this.labelTaskNumber);
            this.Controls.Add(this.textBoxTaskNumber);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ShipmentForm";
            this.Text = "Отгрузка";
            this.TopMost = true;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Resize += new System.EventHandler(this.Form_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form_Closing);
            this.Load += new System.EventHandler(this.Form_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
