using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

namespace TelroVik.UI.Controls
{
    public class RichTextBoxPrintCtrl : RichTextBox
    {
        /// <summary>
        /// Offset into Text where the next page starts. It carries over between PrintPage calls of
        /// one job and returns to 0 after the last page.
        /// </summary>
        int printed = 0;

        /// <summary>
        /// Prints one page from the current offset and returns the total characters printed so far.
        /// Example: 5000 characters at 2000 per page return 2000, 4000, then 5000 with HasMorePages
        /// false.
        /// </summary>
        public int Print(int charFrom, int charTo, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            string s = this.Text;
            s = s.Substring(printed);

            int charactersOnPage = 0;
            int linesPerPage = 0;

            // Sets the value of charactersOnPage to the number of characters 
            // of stringToPrint that will fit within the bounds of the page.
            g.MeasureString(s, this.Font,
                e.MarginBounds.Size, StringFormat.GenericTypographic,
                out charactersOnPage, out linesPerPage);

            // Draws the string within the bounds of the page
            g.DrawString(s, Font, Brushes.Black, e.MarginBounds,
                StringFormat.GenericTypographic);

            //Find out how many characters we have printed
            if (charactersOnPage > s.Length)
            {
                // Keeps the Substring below within the string's length.
                charactersOnPage = s.Length;
            }
            s = s.Substring(charactersOnPage);

            //Record printed chars so far
            printed += charactersOnPage;

            int n = printed;

            //Is the page full?
            if (s.Length > 0)
            {
                // If there are more lines, print another page.
                e.HasMorePages = true;
            }
            else
            {
                //Reset total printed chars
                printed = 0;

                // If there are no more lines, stop printing.
                e.HasMorePages = false;
            }

            return n;
        }
    }
}
