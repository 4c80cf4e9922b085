/*
 * Drives the real shipment screen end to end: one shared background STA thread runs each test's
 * form under Application.Run, barcodes reach it through a ScanReader installed as standard input,
 * and results are checked on screen and in the warehouse server state the base class provides.
 * Each test's constructor queues a new form and waits until it is shown; Dispose closes it and
 * confirms the exit question. Helpers read private fields by reflection, post key presses to the
 * UI thread and poll with Wait, because the form reacts asynchronously.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DradeZa;
using DradeZa.v2;
using Shipment;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Строки сканера: сканер читает их из стандартного ввода
    /// </summary>
    class ScanReader : TextReader
    {
        /// <summary>
        /// ReadLine blocks in Take until a test adds a barcode and never returns null, which
        /// TextReader callers treat as end of input; other reads keep the TextReader defaults.
        /// </summary>
        public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

        public override string ReadLine()
        {
            return Lines.Take();
        }
    }

    /// <summary>
    /// Экран отгрузки в своём потоке, как его запускает Program, против стенда складской системы
    /// </summary>
    [Collection("stand-in")]
    public class FormTests : StandIn
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        // Один поток интерфейса на все тесты: Mono привязывает синхронизацию форм к первому такому потоку
        static readonly BlockingCollection<Action> ui = new BlockingCollection<Action>();
        readonly ScanReader scanner = new ScanReader();
        /// <summary>
        /// Set by FormClosed; Dispose checks it to skip closing a form that a test already closed.
        /// </summary>
        readonly ManualResetEvent closed = new ManualResetEvent(false);
        ShipmentForm form;

        /// <summary>
        /// Actions run one after another on this single thread, and Application.Run inside an
        /// action blocks until its form closes, so the next test's form can only start after the
        /// previous one is gone.
        /// </summary>
        static FormTests()
        {
            var thread = new Thread(delegate ()
            {
                foreach (var action in ui.GetConsumingEnumerable())
                    action();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public FormTests()
        {
            // Installed before the form is queued, so the form's scanner reads this test's lines.
            Console.SetIn(scanner);
            var shown = new ManualResetEvent(false);
            // The form is created on the UI thread so that its controls belong to that thread.
            ui.Add(delegate
            {
                form = new ShipmentForm();
                form.Shown += delegate { shown.Set(); };
                form.FormClosed += delegate { closed.Set(); };
                Application.Run(form);
            });
            // The test fails here if the form is not shown within 20 seconds.
            Assert.True(shown.WaitOne(20000));
        }

        public override void Dispose()
        {
            // Close is posted to the UI thread and is expected to raise the exit confirmation,
            // which Answer accepts; if no box appears, Answer's assertion fails.
            if (!closed.WaitOne(0))
            {
                form.BeginInvoke((MethodInvoker)form.Close);
                Answer("Yes");
                closed.WaitOne(5000);
            }
            base.Dispose();
        }

        T Field<T>(object owner, string name)
        {
            // GetField with these flags sees only private fields declared on the runtime type, not
            // on its base classes; an unknown name yields null and a NullReferenceException.
            return (T)owner.GetType().GetField(name, Private).GetValue(owner);
        }

        Control Part(string name)
        {
            return Field<Control>(form, name);
        }

        string Text(string name)
        {
            return Utils.GetText(Part(name));
        }

        ShipmentProcessor Processor
        {
            get { return Field<ShipmentProcessor>(form, "processor"); }
        }

        /// <summary>
        /// Нажать клавишу на элементе, как пользователь
        /// </summary>
        void Key(Control control, Keys key)
        {
            // BeginInvoke does not wait: a key handler may open a modal message box, which would
            // block Invoke until it is answered, and Answer has to run from the test thread
            // meanwhile.
            control.BeginInvoke((MethodInvoker)delegate
            {
                control.Focus();
                // Invoking the protected OnKeyDown through reflection dispatches to any override
                // and raises KeyDown without a real keypress.
                typeof(Control).GetMethod("OnKeyDown", Private).Invoke(control, new object[] { new KeyEventArgs(key) });
            });
        }

        void Key(string name, Keys key)
        {
            Key(Part(name), key);
        }

        void Type(Control control, string text)
        {
            // Invoke waits, so the text and any TextChanged handling are done before the next
            // step; the total-quantity check right after Type relies on this.
            control.Invoke((MethodInvoker)delegate
            {
                control.Focus();
                control.Text = text;
            });
        }

        void Wait(Func<bool> condition)
        {
            // Polls up to 200 times at 50 ms, about 10 seconds, then checks once more, so a late
            // success still passes and a timeout fails the test.
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// Дождаться окна сообщения и ответить на него кнопкой
        /// </summary>
        /// <returns>Заголовок и текст сообщения</returns>
        string Answer(string button)
        {
            Form box = null;
            Wait(delegate
            {
                // Enumerating OpenForms can throw while the UI thread opens or closes a form; the
                // exception is ignored and the next poll retries.
                try { box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible); }
                catch (InvalidOperationException) { }
                return box != null;
            });
            // Returns caption and text joined by "|", e.g. "Отгрузка на сумму: 179.8|Печатать
            // наклейки?"; button names a private handler, so "Yes" calls YesClick.
            var text = box.Text + "|" + Field<string>(box, "msgbox_text");
            box.BeginInvoke((MethodInvoker)delegate { box.GetType().GetMethod(button + "Click", Private).Invoke(box, new object[] { box, EventArgs.Empty }); });
            // Waiting for the box to hide keeps the next Answer from finding the same box.
            Wait(() => !box.Visible);
            return text;
        }

        /// <summary>
        /// Загрузить задание сканом и дождаться корзины
        /// </summary>
        void Load(string number)
        {
            scanner.Lines.Add(number);
            // This status bar text is the sign that a task and its basket are loaded.
            Wait(() => Text("statusBar") == "Корзина - ОК");
        }

        ListView Grid
        {
            get { return Field<ListView>(Part("gridView"), "listView"); }
        }

        List<string> Rows()
        {
            var rows = new List<string>();
            Grid.Invoke((MethodInvoker)delegate
            {
                foreach (ListViewItem item in Grid.Items)
                    rows.Add(string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)) + " " + item.ForeColor.Name);
            });
            return rows;
        }

        void Pick(int row)
        {
            // The row is selected synchronously, then Enter is posted like a keypress.
            Grid.Invoke((MethodInvoker)delegate { Grid.Items[row].Selected = true; });
            Key(Grid, Keys.Enter);
        }

        [Fact]
        public void StartShowsTheTaskPrompt()
        {
            Assert.StartsWith("Отсканируйте задание", Text("textBoxDescription"));
            Assert.Equal("F1- Справка", Text("statusBar"));
            Assert.Same(Part("textBoxTaskNumber"), Utils.FindFocusedControl(form));
        }

        [Fact]
        public void UnknownNumberIsWarnedAndScannedTaskLoads()
        {
            // An unknown number shows a warning and clears the number field before the scan loads
            // 1001.
            Type(Part("textBoxTaskNumber"), "9999");
            Key("textBoxTaskNumber", Keys.Return);
            Wait(() => Text("textBoxDescription").StartsWith("Задание не найдено"));
            Assert.Equal("", Text("textBoxTaskNumber"));

            Load("1001");
            Assert.Equal("ООО Ромашка", Text("labelAccount"));
            Assert.Equal("Отгрузка по счёту: СЧ-501", Utils.GetText(form));
            Assert.Equal("П-01", Text("labelCustomerSlot"));
            Assert.True(Part("textBoxOfferingCode").Enabled);
        }

        [Fact]
        public void TaskListPagesAndLoadsTheChosenTask()
        {
            // Return with an empty number opens the task list; Right and Left page through it, and
            // Enter on row 1 loads that task.
            Key("textBoxTaskNumber", Keys.Return);
            Wait(() => Rows().Count == 10);
            Assert.Equal("101 1001 СЧ-501 ООО Ромашка SkyBlue", Rows()[0]);
            Assert.EndsWith("Blue", Rows()[1]);
            Assert.EndsWith("Green", Rows()[2]);
            Key(Grid, Keys.Right);
            Wait(() => Rows().Count == 3);
            Key(Grid, Keys.F10);
            Assert.Contains("Нет заданий для отображения", Answer("Ok"));
            Key(Grid, Keys.Left);
            Wait(() => Rows().Count == 10);
            Pick(1);
            Wait(() => Text("statusBar") == "Корзина - ОК");
            Assert.Equal("ИП Иванов", Text("labelAccount"));
        }

        [Fact]
        public void NextCellButtonShowsTheNextCell()
        {
            Load("1004");
            Assert.Equal("П-01", Text("labelCustomerSlot"));
            // PerformClick is posted so the test thread is free to poll for the next cell.
            Part("buttonGetCustomerSlot").BeginInvoke((MethodInvoker)((Button)Part("buttonGetCustomerSlot")).PerformClick);
            Wait(() => Text("labelCustomerSlot") == "П-02");
        }

        [Fact]
        public void ProductListShowsQuantitiesAndPicksAProduct()
        {
            Load("1001");
            Key("textBoxOfferingCode", Keys.Return);
            Wait(() => Rows().Count == 2);
            Assert.Equal("1 100-001 Молоко 3,2% 1 л 5 50 0 Black", Rows()[0]);
            Pick(0);
            Wait(() => Text("textBoxOfferingCode") == "4600000000011");
            Assert.StartsWith("Молоко 3,2% 1 л", Text("labelOffering"));
            Assert.True(Part("textBoxQuantity").Enabled);
        }

        [Fact]
        public void ScannedProductsMoveIntoTheBasketUntilTheTaskIsConfirmed()
        {
            Load("1001");
            // Несколько штрих-кодов: выбор коробки по 12
            scanner.Lines.Add("14600000000025");
            Wait(() => Rows().Count == 2);
            Pick(1);
            // Picking the box of 12 sets the quantifier, so 3 boxes give 36 units; only 24 are
            // allowed, so 2 boxes are moved and 76 remain in the cell.
            Wait(() => Text("textBoxQuantifier") == "12");
            Type(Part("textBoxQuantity"), "3");
            Assert.Equal("36", Text("textBoxTotalQuantity"));
            Key("textBoxQuantity", Keys.Return);
            Assert.Contains("меньше/равно 24", Answer("Ok"));
            Type(Part("textBoxQuantity"), "2");
            Key("textBoxQuantity", Keys.Return);
            Wait(() => Task("101").Got("2") == 24);
            Assert.Equal(76, Stock("П-01", "2"));

            // Продукт в полном объёме не берётся повторно
            scanner.Lines.Add("4600000000028");
            Assert.Contains("в полном объёме", Answer("Ok"));

            // Следующий скан перемещает ожидающий продукт; задание выполнено
            scanner.Lines.Add("4600000000011");
            Wait(() => Text("textBoxOfferingCode") == "4600000000011");
            Type(Part("textBoxQuantity"), "5");
            // A second scan of the awaited product confirms the typed quantity of 5, which
            // completes the task and brings up the label question.
            scanner.Lines.Add("4600000000011");
            Assert.Contains("Печатать наклейки?", Answer("Cancel"));
            Assert.Equal("Confirmed", Task("101").Status);
            Assert.Equal(5, Task("101").Got("1"));
        }

        [Fact]
        public void ProductWithoutBarcodesGetsOneInTheEditor()
        {
            // The first product of task 1002 has no barcodes, so picking it opens the editor;
            // saving stores the barcode on the server, which fills in its ID.
            Load("1002");
            Key("textBoxOfferingCode", Keys.Return);
            Wait(() => Rows().Count == 2);
            Pick(0);
            var editor = Part("barcodeEditor");
            Wait(() => ((DradeZa.Controls.BarcodeEditor)editor).IsVisible);
            Type(Field<Control>(editor, "textBoxBarcode"), "2000000000015");
            Type(Field<Control>(editor, "textBoxQuantifier"), "2");
            Key(Field<Control>(editor, "textBoxQuantifier"), Keys.Return);
            Wait(() => Field<ListView>(editor, "listView").Items.Count == 1);
            editor.Invoke((MethodInvoker)((Button)Field<Control>(editor, "buttonSave")).PerformClick);
            Wait(() => !((DradeZa.Controls.BarcodeEditor)editor).IsVisible);
            Assert.Equal("2000000000015", Text("textBoxOfferingCode"));
            Assert.Equal("2", Text("textBoxQuantifier"));
            var saved = server.State.Products.Find(p => p.ID == "3").Barcodes.Single();
            Assert.Equal("2000000000015", (string)saved["Code"]);
            Assert.False(string.IsNullOrEmpty((string)saved["ID"]));
        }

        [Fact]
        public void ConfirmedTaskShipsWithTheNumberOfPlaces()
        {
            // Scanning task 1003 leads straight to the shipping prompt with the amount; the number
            // of places typed afterwards closes the task and clears the current task.
            scanner.Lines.Add("1003");
            Assert.Equal("Отгрузка на сумму: 179.8|Печатать наклейки?", Answer("Yes"));
            var places = Part("splashInputExtPlaceCount");
            Wait(() => ((DradeZa.Controls.SplashInputExt)places).IsVisible);
            var box = Field<Control>(places, "textBox");
            Type(box, "3");
            Key(box, Keys.Return);
            Wait(() => Task("103").Status == "Closed");
            Assert.Equal(3, Task("103").Places);
            Wait(() => Text("statusBar") == "Отгружено");
            Assert.Equal("", Text("textBoxTaskNumber"));
            Assert.Null(Processor.StoreTask);
        }

        [Fact]
        public void EscapeClearsTheProductThenAsksToExit()
        {
            var colors = new List<Color>();
            // Colours are recorded because the red flash during loading is over before a poll
            // could see it.
            form.BackColorChanged += delegate { colors.Add(form.BackColor); };
            Type(Part("textBoxTaskNumber"), "1001");
            Key("textBoxTaskNumber", Keys.Return);
            Wait(() => Text("statusBar") == "Корзина - ОК");
            Assert.Contains(Color.Red, colors);
            Wait(() => form.BackColor != Color.Red);

            scanner.Lines.Add("4600000000011");
            Wait(() => Processor.Offering != null && Text("textBoxOfferingCode") != "");
            // The first Escape only drops the product; a second one asks to exit, and Yes closes
            // the form, so Dispose has nothing left to close.
            Key("textBoxOfferingCode", Keys.Escape);
            Wait(() => Text("textBoxOfferingCode") == "");
            Assert.Null(Processor.Offering);
            Key("textBoxOfferingCode", Keys.F1);
            Assert.Contains("F1 - Справка", Answer("Ok"));
            Key("textBoxOfferingCode", Keys.Escape);
            Assert.Contains("Вы действительно желаете выйти?", Answer("Yes"));
            Assert.True(closed.WaitOne(5000));
        }
    }
}
