using System;
using System.Collections.Generic;

namespace DradeZa.v2.Models.BarcodeEditor
{
    /// <summary>
    /// Штрих-код в редакторе
    /// </summary>
    public class Barcode
    {
        public string ID { get; set; }
        public string Code { get; set; }
        public decimal Quantifier { get; set; }
        public decimal Weight { get; set; }

        public Barcode(string id, string code, decimal quantifier, decimal weight)
        {
            ID = id;
            Code = code;
            Quantifier = quantifier;
            Weight = weight;
        }
    }

    /// <summary>
    /// Продукт в редакторе штрих-кодов
    /// </summary>
    public class BarcodeOffering
    {
        public string Name { get; set; }
        public string Index { get; set; }
        public string Unit { get; set; }
        public List<Barcode> Barcodes { get; set; }
    }

    /// <summary>
    /// Аргументы событий редактора штрих-кодов
    /// </summary>
    public class BarcodeEventArgs : EventArgs
    {
        public List<Barcode> Barcodes { get; set; }
        // Индекс выбранного штрих-кода, -1 когда не выбран
        public int SelectedIndex { get; set; }
    }
}
