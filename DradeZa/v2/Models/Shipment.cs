using System.Collections.Generic;

namespace DradeZa.v2.Models.Shipment
{
    /// <summary>
    /// Задание на отгрузку
    /// </summary>
    public class ShipmentTask
    {
        public string ID { get; set; }
        public string Number { get; set; }
        public string InvoiceNumber { get; set; }
        public string AccountName { get; set; }
        public TaskStatus Status { get; set; }
    }

    /// <summary>
    /// Продукт задания на отгрузку
    /// </summary>
    public class ShipmentOffering
    {
        public string ID { get; set; }
        public string Index { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        // Количество в задании, на ячейке подготовки и в корзине
        public double InTask { get; set; }
        public double OnCustomerSlot { get; set; }
        public double OnShipmentSlot { get; set; }
        public List<OfferingCode> Barcodes { get; set; }
        // Выбранный штрих-код
        public OfferingCode Barcode { get; set; }
        // Счётное количество к перемещению в корзину
        public double Quantity { get; set; }
    }
}
