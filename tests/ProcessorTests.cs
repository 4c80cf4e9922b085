using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using DradeZa.v2;
using DradeZa.v2.Models;
using DradeZa.v2.Models.BarcodeEditor;
using DradeZa.v2.Models.Shipment;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Стенд складской системы с исходными данными на адресе из настройки тестов
    /// </summary>
    public class StandIn : IDisposable
    {
        /// <summary>
        /// The address comes from the WarehouseAddress app setting, and the seed file path is
        /// resolved against the test output directory.
        /// </summary>
        protected readonly WarehouseServer.Server server = new WarehouseServer.Server(
            ConfigurationManager.AppSettings["WarehouseAddress"], Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));

        public StandIn()
        {
            server.Start();
        }

        public virtual void Dispose()
        {
            server.Stop();
        }

        protected WarehouseServer.StoreTask Task(string id)
        {
            return server.State.Tasks.Find(t => t.ID == id);
        }

        protected decimal Stock(string slot, string product)
        {
            return server.State.Slots.Find(s => s.Code == slot).Stock[product];
        }
    }

    [Collection("stand-in")]
    public class ProcessorTests : StandIn
    {
        readonly ShipmentProcessor processor = new ShipmentProcessor();
        readonly List<TaskStatus> statuses = new List<TaskStatus>();

        public ProcessorTests()
        {
            // The statuses are collected in the order they are raised, so tests can assert an
            // exact sequence of status changes.
            processor.OnTaskStatusChanged += delegate (TaskStatus s, ResultInfo r) { statuses.Add(s); };
        }

        /// <summary>
        /// The lookup callback must set result before Load returns. The two slot requests pass
        /// callbacks that discard their results, so they are made only for their effect on the
        /// processor's state.
        /// </summary>
        ResultInfo Load(string number)
        {
            ResultInfo result = null;
            processor.GetTaskByCode(number, delegate (ShipmentTask t, ResultInfo r) { result = r; });
            processor.GetCustomerSlot(delegate (BaseSlot s, ResultInfo r) { });
            processor.GetShipmentSlot(delegate (BaseSlot s, ResultInfo r) { });
            return result;
        }

        [Fact]
        public void UnknownTaskAndBarcodeAreRefused()
        {
            Assert.Equal(OperationResult.Unsuccessful, Load("9999").OperationResult);
            Assert.Null(processor.StoreTask);

            Load("1001");
            // "0000" matches no product, so the call is refused and the processor keeps no
            // offering.
            var result = processor.GetOfferingWithMoveToShipmentSlot("0000");
            Assert.Equal(OperationResult.Unsuccessful, result.OperationResult);
            Assert.Null(processor.Offering);
            // Штрих-код продукта, которого нет в задании
            Assert.Equal(OperationResult.Unsuccessful, processor.GetOfferingWithMoveToShipmentSlot("4600000000059").OperationResult);
        }

        [Fact]
        public void UnreachableWarehouseIsAnError()
        {
            server.Stop();
            ResultInfo result = null;
            processor.OnStoreTaskListChanged += delegate (List<ShipmentTask> l, ResultInfo r) { result = r; };
            processor.GetTasksList(1, 10);
            Assert.Equal(OperationResult.Error, result.OperationResult);
            // After the failed request, the processor must also report that it is no longer busy.
            Assert.False(processor.DataProcessing);
        }

        [Fact]
        public void MoveOverStockOrNeedIsRefused()
        {
            // Задание 1004: 10 шт. продукта 4; на ячейке П-01 их 6
            Load("1004");
            processor.GetOfferingWithMoveToShipmentSlot("4600000000042");
            // 7 exceeds the 6 in the cell, and 11 exceeds the 10 the task needs. Each move is
            // refused.
            foreach (var quantity in new[] { 7.0, 11.0 })
            {
                ResultInfo result = null;
                processor.Offering.Quantity = quantity;
                processor.MoveOfferingToShipmentSlot(delegate (ResultInfo r) { result = r; });
                Assert.Equal(OperationResult.Unsuccessful, result.OperationResult);
            }
            // The stock in the cell and the quantity gathered for the task stay as they were,
            // which shows that neither refused move was partly applied.
            Assert.Equal(6, Stock("П-01", "4"));
            Assert.Equal(0, Task("104").Got("4"));
        }

        [Fact]
        public void NextCellCyclesOverCellsHoldingWhatIsNeeded()
        {
            // Продукт 6 задания 1006 лежит на П-02 и П-03, но не на П-01
            var cells = new List<string>();
            Load("1006");
            // Load has already made one GetCustomerSlot call, and only the two calls that follow
            // it are recorded here.
            for (int i = 0; i < 2; i++)
                processor.GetCustomerSlot(delegate (BaseSlot s, ResultInfo r) { cells.Add(s.Code); });
            Assert.Equal(new[] { "П-03", "П-02" }, cells);
        }

        [Fact]
        public void CompleteTaskTurnsConfirmedThenClosed()
        {
            // Задание 1012: 2 шт. продукта 5 по 65
            Load("1012");
            // The first scan only creates the offering, and the quantity is set on it afterwards.
            Assert.Null(processor.GetOfferingWithMoveToShipmentSlot("4600000000059"));
            processor.Offering.Quantity = 2;
            // Следующий скан сначала перемещает ожидающий продукт
            Assert.Null(processor.GetOfferingWithMoveToShipmentSlot("4600000000059"));
            Assert.Equal(new[] { TaskStatus.Confirmed }, statuses.ToArray());
            Assert.Null(processor.Offering);
            Assert.Equal("Confirmed", Task("112").Status);
            Assert.Equal(18, Stock("П-01", "5"));

            // 2 units at 65 each give 130.
            Assert.Equal(130, processor.GetOnShipmentSlotAmount());
            // 3 is stored as the task's Places once the task is closed.
            Assert.True(processor.ExecuteShipment(3));
            Assert.Equal(new[] { TaskStatus.Confirmed, TaskStatus.Closed }, statuses.ToArray());
            Assert.Equal("Closed", Task("112").Status);
            Assert.Equal(3, Task("112").Places);
        }

        [Fact]
        public void SavedBarcodesComeBackWithIDs()
        {
            // The barcode is sent without an ID, and the saved copy that comes back must carry an
            // ID set by the server.
            var saved = processor.SaveOfferingBarcodes("3", new List<Barcode> { new Barcode(null, "2000000000015", 2.5m, 0) });
            Assert.Equal("2000000000015", saved[0].Code);
            Assert.Equal(2.5m, saved[0].Quantifier);
            Assert.False(string.IsNullOrEmpty(saved[0].ID));
            // That ID must match the one stored on the first barcode of product 3 in the server
            // state.
            Assert.Equal(saved[0].ID, (string)server.State.Products.Find(p => p.ID == "3").Barcodes[0]["ID"]);
        }
    }
}
