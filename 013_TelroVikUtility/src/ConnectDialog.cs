/*
 * A modal form that collects a port name, a baud rate and a protocol; ShowConnectDialog reads its
 * three properties after OK and passes them to Connect.
 */
using System.Windows.Forms;
using TelroVik.Utility.Global;

namespace TelroVik.Utility
{
    /// <summary>
    /// Asks for the serial port, its baud rate and the receiver's protocol.
    /// </summary>
    public class ConnectDialog : Form
    {
        private TextBox _portName = new TextBox();
        private ComboBox _baudRate = new ComboBox();
        private ComboBox _protocol = new ComboBox();

        public ConnectDialog()
        {
            Text = "Connect to the receiver";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new System.Drawing.Size(260, 130);
            _portName.Text = "COM1";
            _baudRate.Items.AddRange(new object[] { 4800, 9600, 19200, 38400, 57600, 115200 });
            // Selecting the boxed 9600 matches the list item by Equals, and DropDownList keeps the
            // choice to a listed rate, so BaudRate always unboxes an int.
            _baudRate.SelectedItem = 9600;
            _baudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the DataType values themselves, so the DataType property casts the
            // selection straight back.
            _protocol.Items.AddRange(new object[] { DataType.NMEA, DataType.Binary });
            _protocol.SelectedIndex = 0;
            _protocol.DropDownStyle = ComboBoxStyle.DropDownList;
            AddRow(0, "Port:", _portName);
            AddRow(1, "Baud rate:", _baudRate);
            AddRow(2, "Protocol:", _protocol);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new System.Drawing.Point(90, 100);
            Controls.Add(ok);
            // Enter presses OK; closing the window instead returns Cancel, on which the caller
            // does nothing.
            AcceptButton = ok;
        }

        private void AddRow(int row, string text, Control control)
        {
            Label label = new Label();
            label.Text = text;
            // Rows are 30 px apart and each label sits 3 px below its field; row 2, for example,
            // puts the label at y 73 and the field at y 70.
            label.Location = new System.Drawing.Point(10, 13 + row * 30);
            label.AutoSize = true;
            control.Location = new System.Drawing.Point(90, 10 + row * 30);
            control.Width = 150;
            Controls.Add(label);
            Controls.Add(control);
        }

        public string PortName
        {
            // A blank entry comes out empty here and is rejected by Connect.
            get { return _portName.Text.Trim(); }
        }

        public int BaudRate
        {
            get { return (int)_baudRate.SelectedItem; }
        }

        public DataType DataType
        {
            get { return (DataType)_protocol.SelectedItem; }
        }
    }
}
