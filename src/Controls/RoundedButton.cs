/*
 * A flat button that paints itself as a rounded rectangle in the colour of its type: royal blue
 * for primary actions, dark blue for secondary ones, with white bold text.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DAFTAR_AI.Utilities;

namespace DAFTAR_AI.Controls
{
    /// <summary>
    /// Any value other than Primary is painted with the secondary colour, because OnPaint tests
    /// only for Primary.
    /// </summary>
    public enum ButtonType
    {
        Primary,
        Secondary
    }

    public class RoundedButton : Button
    {
        public ButtonType ButtonType { get; set; } = ButtonType.Primary;
        public int BorderRadius { get; set; } = 8;

        public RoundedButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            ForeColor = Color.White;
            Font = new Font("Segoe UI", 9F, FontStyle.Bold);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color fill = ButtonType == ButtonType.Primary ? ThemeManager.PrimaryColor : ThemeManager.AccentColor;
            // Each corner arc is drawn inside a square twice the radius wide; with the default
            // radius of 8, that square is 16 pixels.
            int diameter = BorderRadius * 2;
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The corners outside the arcs get the parent's back colour so they blend with what is
            // behind the button; a button with no parent gets white corners.
            e.Graphics.Clear(Parent?.BackColor ?? Color.White);
            using (GraphicsPath path = new GraphicsPath())
            using (SolidBrush brush = new SolidBrush(Enabled ? fill : Color.Gray))
            {
                path.AddArc(0, 0, diameter, diameter, 180, 90);
                // The right and bottom arcs start at size - diameter - 1 so the shape ends on the
                // last pixel. For example, Width 90 with diameter 16 starts at x 73 and covers
                // 73..88, which stays inside 0..89.
                path.AddArc(Width - diameter - 1, 0, diameter, diameter, 270, 90);
                path.AddArc(Width - diameter - 1, Height - diameter - 1, diameter, diameter, 0, 90);
                path.AddArc(0, Height - diameter - 1, diameter, diameter, 90, 90);
                path.CloseFigure();
                // A disabled button is filled grey, but its text keeps ForeColor.
                e.Graphics.FillPath(brush, path);
            }
            // The text is drawn after the fill so it lies on top of it, centred in the whole
            // client area.
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
