/*
 * Concrete NMEA formatter that adds nothing to the behavior of its base class.
 */
namespace TelroVik.Utility.Parser.NMEA
{
	public class NMEAUnknownFormatter : NMEAFormatterBase
	{
	}
}
