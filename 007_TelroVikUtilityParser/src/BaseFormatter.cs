/*
 * Declares the Decode and Encode pair that each formatter subclass must implement.
 */
namespace TelroVik.Utility.Parser
{
    public abstract class BaseFormatter
    {
        public abstract void Decode();
        public abstract void Encode();
         
    }
}
