/*
 * Drives a shipment task against the warehouse service. It tracks the current preparation slot and
 * the basket, fetches the next slot and the basket, moves the counted quantity of the current
 * product into the basket, looks products up by scanned barcode, reads the basket total and ships
 * it. Each task request sends the task ID and current slot code built by TaskArgs. Fetch fills its
 * data only on success, so a failed call leaves the slots and status as they were. Moves and
 * shipments report status changes through TaskStatusChanged.
 */
using System;
using System.Collections.Generic;
using DradeZa.v2.Models;
using DradeZa.v2.Models.BarcodeEditor;
using DradeZa.v2.Models.Shipment;
using Newtonsoft.Json.Linq;

namespace DradeZa.v2
{
    /// <summary>
    /// Обработчик заданий на отгрузку
    /// </summary>
    public class ShipmentProcessor : TaskProcessor<ShipmentTask, ShipmentOffering>
    {
        // Текущая ячейка подготовки и корзина задания
        BaseSlot customerSlot;
        BaseSlot shipmentSlot;

        public override ShipmentTask StoreTask
        {
            get { return base.StoreTask; }
            set
            {
                // Slots belong to one task, so switching tasks drops both before the next request.
                customerSlot = null;
                shipmentSlot = null;
                base.StoreTask = value;
            }
        }

        protected override JObject TaskArgs()
        {
            var args = new JObject();
            // A missing task or slot is sent as JSON null.
            args["task"] = StoreTask == null ? null : StoreTask.ID;
            args["slot"] = customerSlot == null ? null : customerSlot.Code;
            return args;
        }

        /// <summary>
        /// Получить следующую после текущей ячейку подготовки задания
        /// </summary>
        public void GetCustomerSlot(Action<BaseSlot, ResultInfo> callback)
        {
            BaseSlot slot;
            // Sends the current slot so the service can return the one after it. On failure, slot
            // is null and the stored slot stays.
            var resultInfo = DataFetcher.Fetch("nextslot", TaskArgs(), out slot);
            if (resultInfo.OperationResult == OperationResult.Succes)
                customerSlot = slot;
            // The callback gets the slot and result even when the call failed.
            callback(slot, resultInfo);
        }

        /// <summary>
        /// Получить корзину задания
        /// </summary>
        public void GetShipmentSlot(Action<BaseSlot, ResultInfo> callback)
        {
            BaseSlot slot;
            var resultInfo = DataFetcher.Fetch("basket", TaskArgs(), out slot);
            if (resultInfo.OperationResult == OperationResult.Succes)
                shipmentSlot = slot;
            callback(slot, resultInfo);
        }

        /// <summary>
        /// Переместить счётное количество текущего продукта из ячейки подготовки в корзину
        /// </summary>
        public void MoveOfferingToShipmentSlot(Action<ResultInfo> callback)
        {
            var resultInfo = Move();
            // The callback runs before any status change, so the caller sees the move result
            // first.
            callback(resultInfo);
            if (IsConfirmed(resultInfo))
                TaskStatusChanged(TaskStatus.Confirmed, resultInfo);
        }

        /// <summary>
        /// Переместить ожидающий продукт в корзину и выбрать продукт задания по штрих-коду
        /// </summary>
        /// <returns>Результат для отображения или null</returns>
        public ResultInfo GetOfferingWithMoveToShipmentSlot(string barcode)
        {
            ResultInfo resultInfo;
            if (Offering != null)
            {
                // A product still pending from the previous scan is moved to the basket first. If
                // that fails, its result is returned and the product stays pending.
                resultInfo = Move();
                if (resultInfo.OperationResult != OperationResult.Succes)
                    return resultInfo;

                // Cleared once moved, so a failure further down can't move it a second time.
                Offering = null;
                // Задание выполнено: дальше ведёт обработка смены статуса
                if (IsConfirmed(resultInfo))
                {
                    TaskStatusChanged(TaskStatus.Confirmed, resultInfo);
                    return null;
                }
            }

            var args = TaskArgs();
            args["barcode"] = barcode;
            ShipmentOffering offering;
            resultInfo = DataFetcher.Fetch("offering", args, out offering);
            if (resultInfo.OperationResult != OperationResult.Succes)
                return resultInfo;

            // Remembers which of the product's codes was scanned; it is null when none matches
            // exactly.
            offering.Barcode = offering.Barcodes.Find(delegate (OfferingCode b) { return b.Code == barcode; });
            Offering = offering;
            // null means there is nothing to show: the product is now pending until the next scan
            // or MoveOfferingToShipmentSlot.
            return null;
        }

        ResultInfo Move()
        {
            var args = TaskArgs();
            // The basket code is null until GetShipmentSlot has succeeded.
            args["basket"] = shipmentSlot == null ? null : shipmentSlot.Code;
            args["id"] = Offering.ID;
            args["quantity"] = Offering.Quantity;
            ShipmentTask task;
            var resultInfo = DataFetcher.Fetch("move", args, out task);
            // The task is filled only on success, so the local status follows the service only
            // then.
            if (task != null && StoreTask != null)
                StoreTask.Status = task.Status;
            return resultInfo;
        }

        bool IsConfirmed(ResultInfo resultInfo)
        {
            return resultInfo.OperationResult == OperationResult.Succes && StoreTask != null && StoreTask.Status == TaskStatus.Confirmed;
        }

        /// <summary>
        /// Сумма продуктов в корзине задания
        /// </summary>
        public double GetOnShipmentSlotAmount()
        {
            double amount;
            var resultInfo = DataFetcher.Fetch("amount", TaskArgs(), out amount);
            if (resultInfo.OperationResult != OperationResult.Succes)
                Error(resultInfo.Message);
            // On failure Error is called and 0 is returned.
            return amount;
        }

        /// <summary>
        /// Отгрузить корзину задания с количеством мест
        /// </summary>
        public bool ExecuteShipment(int places)
        {
            var args = TaskArgs();
            // The number of places is sent along with the task and slot.
            args["places"] = places;
            ShipmentTask task;
            var resultInfo = DataFetcher.Fetch("ship", args, out task);
            if (resultInfo.OperationResult != OperationResult.Succes)
            {
                Error(resultInfo.Message);
                return false;
            }

            // The returned status is stored locally before listeners hear of it.
            StoreTask.Status = task.Status;
            TaskStatusChanged(task.Status, resultInfo);
            return true;
        }

        /// <summary>
        /// Сохранить штрих-коды продукта
        /// </summary>
        /// <returns>Сохранённые штрих-коды или null</returns>
        public List<OfferingCode> SaveOfferingBarcodes(string id, List<Barcode> barcodes)
        {
            List<OfferingCode> saved;
            // The anonymous object serializes to properties named id and barcodes. Only the
            // returned list is used; it is null when the save fails, and the result message is not
            // passed on.
            DataFetcher.Fetch("barcodes", new { id, barcodes }, out saved);
            return saved;
        }
    }
}
