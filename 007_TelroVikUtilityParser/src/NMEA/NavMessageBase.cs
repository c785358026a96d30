namespace TelroVik.Utility.Parser.NMEA
{
    /// <summary>
    /// Base for receiver commands. All fields live in the parent formatter, so each command writes
    /// into the parent's shared array.
    /// </summary>
    public class NavMessageBase
    {
        protected NavNMEAFormatter _parent;

        public NavMessageBase(NavNMEAFormatter parent)
        {
            _parent = parent;
        }

        public string[] Fields()
        {
            return _parent.Fields();
        }

        public string CheckSum
        {
            get { return _parent.CheckSum; }
            set { _parent.CheckSum = value; }
        }

        public string Sentence
        {
            get { return _parent.Sentence; }
            set { _parent.Sentence = value; }
        }

        public string MsgId
        {
            get { return Fields()[1]; }
            set { Fields()[1] = value; }
        }

        public virtual void Encode()
        {
            // Joins the fields with commas but leaves out the last one. For tag, "A", "B", "" this
            // gives tag,A,B and then "*", a two-digit lowercase hex checksum of that text, and CRLF.
            Sentence = Fields()[0];
            for (int i = 1; i < Fields().Length-1; i++)
            {
                Sentence += ",";
                Sentence += Fields()[i];
            }

            Sentence += "*";
            Sentence += NMEAFormatterBase.GenerateCheckSum(Sentence).ToString("x2"); //Hex format.
            Sentence += "\r\n";
        }
    }
}
