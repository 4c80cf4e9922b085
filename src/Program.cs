using System;
using System.Windows.Forms;

namespace Shipment
{
    static class Program
    {
        /// <summary>
        /// Точка входа: экран отгрузки
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new ShipmentForm());
        }
    }
}
