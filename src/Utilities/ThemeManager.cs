/*
 * The program's colours and fonts, as the designer code of the forms uses them: royal blue
 * headings and buttons, light blue grid headers with dark blue text, alice blue alternate rows and
 * Segoe UI throughout.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DAFTAR_AI.Utilities
{
    public static class ThemeManager
    {
        public static readonly Color PrimaryColor = Color.RoyalBlue;
        public static readonly Color AccentColor = Color.DarkBlue;
        public static readonly Color HeaderBackColor = Color.LightBlue;
        public static readonly Color AlternateRowColor = Color.AliceBlue;
        public static readonly Font HeaderFont = new Font("Segoe UI", 16F, FontStyle.Bold);
        public static readonly Font RegularFont = new Font("Segoe UI", 9F, FontStyle.Regular);

        /// <summary>
        /// White background and the regular font for a form.
        /// </summary>
        public static void ApplyFormStyle(Form form)
        {
            form.BackColor = Color.White;
            form.Font = RegularFont;
        }

        /// <summary>
        /// Light blue bold headers, white background and alice blue alternate rows.
        /// </summary>
        public static void ApplyDataGridViewStyle(DataGridView grid)
        {
            grid.BackgroundColor = Color.White;
            grid.BorderStyle = BorderStyle.None;
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersDefaultCellStyle.BackColor = HeaderBackColor;
            grid.ColumnHeadersDefaultCellStyle.ForeColor = AccentColor;
            grid.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            grid.DefaultCellStyle.Font = RegularFont;
            grid.AlternatingRowsDefaultCellStyle.BackColor = AlternateRowColor;
        }
    }
}
