/*
 * Base for controls drawn over a form. It stores a fallback size for when there is no parent,
 * offers visibility through the control's thread, and creates the handle once the parent's handle
 * exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DradeZa.Controls
{
    /// <summary>
    /// Основа элементов, показываемых поверх формы
    /// </summary>
    public class OverlayControl : UserControl
    {
        protected Size parentSize;

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Дескриптор в потоке формы, иначе Mono не маршалирует Utils.Invoke
            if (Parent != null)
                Parent.HandleCreated += delegate { if (!IsHandleCreated) CreateHandle(); };
        }

        public bool IsVisible
        {
            get
            {
                bool visible = false;
                Utils.Invoke(this, delegate { visible = Visible; });
                return visible;
            }
            set { Utils.Invoke(this, delegate { Visible = value; }); }
        }

        protected Size ParentArea()
        {
            if (Parent != null)
                return Parent.ClientSize;
            // Without a parent, the size given to SetParentSize is used, or the control's own size
            // if none was stored.
            return parentSize.IsEmpty ? Size : parentSize;
        }
    }
}
