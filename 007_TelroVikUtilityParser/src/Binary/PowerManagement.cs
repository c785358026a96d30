/*
 * Command formatter whose payload is only the type byte 136, with no parameters.
 */
namespace TelroVik.Utility.Parser.Binary
{
	public class PowerManagement : BinaryFormatterBase
	{
		public PowerManagement()
		{
			base._payload = new byte[] { 136 };
		}

		public override void Encode()
		{
			base.Encode();
		}
	}
}
