/*
 * Paints the panel background as a left-to-right gradient from a fixed green to white, rebuilt for
 * the current client rectangle on every background paint. Resizing and scrolling both force a full
 * repaint, so the gradient always spans the visible area.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NorlaRa
{
    public class BELSAVELGradientPanel : Panel
    {
        private System.ComponentModel.IContainer components;
        public BELSAVELGradientPanel()
        {
            InitializeComponent();
            // With ResizeRedraw, any size change invalidates the whole control, so the gradient is
            // rebuilt for the new width instead of only the newly exposed strips being painted.
            this.ResizeRedraw = true;
        }
        public BELSAVELGradientPanel(System.ComponentModel.IContainer container)
        {
            // Adding the panel to the container lets the container dispose it along with its other
            // components.
            container.Add(this);
            InitializeComponent();
            this.ResizeRedraw = true;
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Rectangle r = this.ClientRectangle;
            using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.FromArgb(61, 178, 61), Color.White, LinearGradientMode.Horizontal))
            {
                // With these blend points, the colour is pure green at the left edge, 68.2% of the
                // way to white at the middle, and white at the right edge.
                float[] factors = { 0f, 0.682f, 1f };
                float[] pos = { 0f, 0.5f, 1.0f };
                Blend myBlend = new Blend();
                myBlend.Factors = factors;
                myBlend.Positions = pos;
                brush.Blend = myBlend;
                e.Graphics.FillRectangle(brush, r);

            }
        }
        protected override void OnScroll(ScrollEventArgs se)
        {
            // Invalidating before the base handler makes the whole background repaint after
            // scrolling, so the gradient stays aligned to the client rectangle.
            this.Invalidate();
            base.OnScroll(se);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }

}
