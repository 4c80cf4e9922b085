/*
 * Shared data shapes for the warehouse client: the operation result and task status enums, the
 * result envelope returned by each DataFetcher.Fetch call, a slot, a product barcode, and the
 * header and row types that feed GridView.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DradeZa.v2.Models
{
    /// <summary>
    /// Результат операции
    /// </summary>
    public enum OperationResult { Succes, Unsuccessful, Error }

    /// <summary>
    /// Статус складского задания
    /// </summary>
    public enum TaskStatus { CheckedIn, CheckInReady, Verified, Confirmed, Closed }

    /// <summary>
    /// Данные результата операции
    /// </summary>
    public class ResultInfo
    {
        public OperationResult OperationResult { get; set; }
        public string Message { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The parameterless constructor lets DataFetcher turn a JSON reply into a ResultInfo.
        /// </summary>
        public ResultInfo() { }

        /// <summary>
        /// Message and Description default to empty strings, not null.
        /// </summary>
        public ResultInfo(OperationResult operationResult, string message = "", string description = "")
        {
            OperationResult = operationResult;
            Message = message;
            Description = description;
        }
    }

    /// <summary>
    /// Складская ячейка
    /// </summary>
    public class BaseSlot
    {
        public string Code { get; set; }
    }

    /// <summary>
    /// Штрих-код продукта
    /// </summary>
    public class OfferingCode
    {
        public string ID { get; set; }
        public string Code { get; set; }
        public decimal Quantifier { get; set; }
        public decimal Weight { get; set; }
    }

    /// <summary>
    /// Заголовок столбца списка
    /// </summary>
    public class ListHeader
    {
        public string Title { get; private set; }
        // Ширина столбца в процентах; 0 скрывает столбец
        public int WidthPercent { get; private set; }

        public ListHeader(string title, int widthPercent)
        {
            Title = title;
            WidthPercent = widthPercent;
        }
    }

    /// <summary>
    /// Строка списка
    /// </summary>
    public class ListItem
    {
        /// <summary>
        /// Values become cells in GridView, with null shown as empty text; the first value is the
        /// row id reported on Enter.
        /// </summary>
        public List<object> Values { get; private set; }
        public Color Color { get; private set; }

        /// <summary>
        /// Rows without a color are drawn black.
        /// </summary>
        public ListItem(List<object> values) : this(values, Color.Black) { }

        public ListItem(List<object> values, Color color)
        {
            Values = values;
            Color = color;
        }
    }
}
