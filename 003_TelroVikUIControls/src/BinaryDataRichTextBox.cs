/*
 * Renders byte frames as a hex dump in a printable rich text box. Each line is an 8-digit
 * uppercase hex address followed by up to 16 two-digit bytes, and the type label ends the first
 * line. AppendBytes routes every AppendText call into a StringBuilder and then pushes the whole
 * frame with a single base append. Left clicks report the character index under the pointer and
 * the Ctrl state through CurrentCharIndexChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;


namespace TelroVik.UI.Controls
{
    public class BinaryDataRichTextBox : RichTextBoxPrintCtrl
    {
        private IContainer components;

        /// <summary>
        /// Collects what AppendText gets while AppendBytes builds one frame's dump, so the text box
        /// takes the frame in one append.
        /// </summary>
        private System.Text.StringBuilder frameDump;

        public BinaryDataRichTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pads the hex text to eight digits by adding 8 - length leading zeros. For example, 0x1A
        /// gives "1a" plus six zeros, "0000001A", and 0 gives "00000000".
        /// </summary>
        public void AppendAddress(uint address)
        {
            string hex = Convert.ToString(address, 16);
            if (hex.Length < 8)
            {
                string prex = "0";
                for (int i = 1; i < 8 - hex.Length; i++)
                {
                    prex += "0";
                }
                hex = hex.Insert(0, prex);
            }
            AppendText(hex.ToUpper());
        }

        /// <summary>
        /// Wraps before writing the 17th byte, because oneLineCharNums grows by 2 per byte and
        /// resets at 32. Each new line's address is 16 more than the previous one. The type label
        /// is written only once, on the first line.
        /// </summary>
        public void AppendBytes(uint address, byte[] bytes, string type)
        {
            frameDump = new System.Text.StringBuilder();
            AppendAddress(address);
            AppendText(" ");

            int oneLineCharNums = 0;
            uint tempAddress = address;

            bool appendAsciiDone = false;
            foreach (byte b in bytes)
            {
                if (oneLineCharNums >= 32)
                {
                    oneLineCharNums = 0;

                    //append type
                    if (!appendAsciiDone)
                    {
                        AppendText(" ");
                        AppendText(type);

                        appendAsciiDone = true;
                    }

                    AppendText("\r\n");
                    tempAddress += 16;
                    AppendAddress(tempAddress);
                    AppendText(" ");
                }
                string strByte = Convert.ToString(b, 16);
                if (strByte.Length < 2)
                {
                    strByte = strByte.Insert(0, "0");
                }
                AppendText(strByte.ToUpper());
                AppendText(" ");

                oneLineCharNums += 2;
            }

            //alignment
            if (!appendAsciiDone)
            {
                // Pads a lone short line with three spaces per missing byte so its label lines up
                // with full lines. With 10 bytes the count stays at 20, and the loop runs for 20
                // through 30, adding 18 spaces. An empty array gets the address, 48 spaces and the
                // label.
                if (oneLineCharNums <= 32)
                {
                    string prex = string.Empty;
                    for (int i = 0; i < 32 - oneLineCharNums; i+=2)
                    {
                        prex += "  ";
                        prex += " ";
                    }
                    AppendText(prex);
                }

                //append type
                AppendText(" ");
                AppendText(type);
            }
            AppendText("\r\n");

            string dump = frameDump.ToString();
            // Cleared so that AppendText calls made outside a frame go straight to the control
            // again.
            frameDump = null;
            base.AppendText(dump);
        }

        /// <summary>
        /// Hides the base method rather than overriding it, so calls made through a RichTextBox
        /// reference are never buffered.
        /// </summary>
        public new void AppendText(string text)
        {
            if (frameDump != null)
            {
                frameDump.Append(text);
                return;
            }
            base.AppendText(text);
        }

        public EventHandler<CharIndexArgs> CurrentCharIndexChanged;
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Raised only for the left button and only when a handler is attached.
            if ((CurrentCharIndexChanged != null) && (e.Button == MouseButtons.Left))
            {
                CharIndexArgs arg = new CharIndexArgs(GetCharIndexFromPosition(new Point(e.X, e.Y)), TelroVik.Utility.Helper.Keyboard.IsKeyPressed(TelroVik.Utility.Helper.Keyboard.VirtualKeyStates.VK_CONTROL));
                CurrentCharIndexChanged(this, arg);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }

    public class CharIndexArgs : EventArgs
    {
        public CharIndexArgs(int index, bool down)
        {
            charIndex = index;
            ctrlKeyDown = down;
        }

        private int charIndex;
        public int CharIndex
        {
            get 
            {
                return charIndex;
            }
        }

        bool ctrlKeyDown;
        public bool CtrlKeyDown
        {
            get
            {
                return ctrlKeyDown;
            }
        }
    }
}
