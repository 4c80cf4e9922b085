/*
 * Shared WinForms helpers. Each control accessor runs its work through Invoke, which calls the
 * action synchronously on the control's thread, so values captured inside are ready when the
 * helper returns. The class also parses numbers with fallback values instead of exceptions, finds
 * the innermost focused control, and plays console beeps by signal type.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DradeZa
{
    /// <summary>
    /// Тип звукового сигнала
    /// </summary>
    public enum BeepType { Short, Correct, Success, Error }

    /// <summary>
    /// Вспомогательные методы. Вызовы из любого потока выполняются в потоке элемента.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Выполнить действие в потоке элемента
        /// </summary>
        public static void Invoke(Control control, Action action)
        {
            // Control.Invoke blocks until the action has run on the control's thread; on that
            // thread the action runs directly.
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }

        public static void SetText(Control control)
        {
            SetText(control, "");
        }

        public static void SetText(Control control, object value)
        {
            // null is written as an empty string, and other values go through ToString.
            Invoke(control, delegate { control.Text = value == null ? "" : value.ToString(); });
        }

        public static string GetText(Control control)
        {
            string text = null;
            // The captured text is filled before Invoke returns, because Invoke is synchronous.
            Invoke(control, delegate { text = control.Text; });
            return text;
        }

        public static void Enable(Control control)
        {
            Enabled(control, true);
        }

        public static void Enabled(Control control, bool enabled)
        {
            Invoke(control, delegate { control.Enabled = enabled; });
        }

        public static void Focus(Control control)
        {
            Focus(control, false);
        }

        public static void Focus(Control control, bool selectAll)
        {
            Invoke(control, delegate
            {
                control.Focus();
                // Select-all applies only to text boxes; other controls just get focus.
                if (selectAll && control is TextBoxBase)
                    ((TextBoxBase)control).SelectAll();
            });
        }

        public static void SetBackColor(Control control, Color color)
        {
            Invoke(control, delegate { control.BackColor = color; });
        }

        public static decimal StrToDecimal(string value)
        {
            return StrToDecimal(value, 0);
        }

        public static decimal StrToDecimal(string value, decimal orDefault)
        {
            decimal result;
            // NumberStyles.Number accepts whitespace, a leading or trailing sign, group separators
            // and the current culture's decimal separator. Any failure returns orDefault.
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out result) ? result : orDefault;
        }

        public static int StrToInt(string value)
        {
            int result;
            // Parsed with integer style in the current culture; any failure returns 0.
            return int.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// Найти сфокусированный элемент внутри контейнера
        /// </summary>
        public static Control FindFocusedControl(Control control)
        {
            Control focused = null;
            Invoke(control, delegate
            {
                // If no container has an active control, the control itself is returned.
                focused = control;
                var container = control as ContainerControl;
                // Each step descends into the active child while that child is itself a container,
                // for example form, then user control, then text box.
                while (container != null && container.ActiveControl != null)
                {
                    focused = container.ActiveControl;
                    container = focused as ContainerControl;
                }
            });
            return focused;
        }

        /// <summary>
        /// Звуковой сигнал: тон и длительность по типу
        /// </summary>
        public static void Beep(BeepType beepType)
        {
            // Frequencies are in hertz and durations in milliseconds. Short, and any other value,
            // fall to the default of 1000 Hz for 50 ms.
            switch (beepType)
            {
                case BeepType.Correct:
                    Console.Beep(1500, 100);
                    break;
                case BeepType.Success:
                    Console.Beep(2000, 150);
                    break;
                case BeepType.Error:
                    Console.Beep(400, 300);
                    break;
                default:
                    Console.Beep(1000, 50);
                    break;
            }
        }
    }
}
