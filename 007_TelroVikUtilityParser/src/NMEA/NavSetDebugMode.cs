/*
 * Builds a four-field DBG sentence from a mode byte and a level byte. The constructor stores both
 * bytes, and Encode writes them as decimal text into slots 2 and 3 before the base encode runs.
 */
namespace TelroVik.Utility.Parser.NMEA
{
    public class NavSetDebugMode : NMEAFormatterBase
    {
        byte mode = 0;
        byte level = 0xFF;
        public NavSetDebugMode(byte mode, byte level)
        {
            this.mode = mode;
            this.level = level;
            ResizeFields(4, Constant.V_PNAWS);
        }

        public override void Encode()
        {
            // $PNAWS,DBG,0,值*cs<CR><LF>
            string[] _fields = this._fields;
            // The local variable refers to the same array as the field, so these writes land in
            // the formatter's own fields. A level of 255 is written as "255".
            _fields[1] = "DBG";
            _fields[2] = mode.ToString();
            _fields[3] = level.ToString();            
            base.Encode();
        }
    }
}
