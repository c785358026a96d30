/*
 * Turns raw binary frames into formatter objects, and formatter objects back into bytes. Decode
 * checks the length and the two leading bytes, then reads the message type at offset 5. It builds
 * the matching BinaryFormatterBase subclass, hands it the whole frame and asks it to decode
 * itself. Encode goes the other way: the formatter serializes its own fields, and the byte array
 * it then holds is returned.
 */
using System;

namespace TelroVik.Utility.Parser.Binary
{
	public static class BinaryParser
	{
		public static BaseFormatter Decode(byte[] sentence)
		{
			// Null input, or input too short to hold the type byte at offset 5, returns null.
			if (sentence == null || sentence.Length < 6)
			{
				return null;
			}
			// A frame whose first two bytes are not 224 followed by 226 is rejected with null
			// rather than an exception.
			if (sentence[0] != 224 || sentence[1] != 226)
			{
				return null;
			}
			BinaryFormatterBase binaryFormatterBase = null;
			byte msgType = sentence[5];
			// Each type value maps to one formatter class. Values 16 through 23 all share
			// BinaryQuery, which is given the type byte. Any value not listed here (9 to 13, 24 to
			// 127, and 141 and up) returns null.
			switch (msgType)
			{
			case 0:
				binaryFormatterBase = new PositionInformation();
				break;
			case 1:
				binaryFormatterBase = new CurrentAlmanac();
				break;
			case 2:
				binaryFormatterBase = new CurrentEphemerisRaw();
				break;
			case 3:
				binaryFormatterBase = new ReceiverFirmwareVersion();
				break;
			case 4:
				binaryFormatterBase = new DebugDataInformation();
				break;
			case 5:
				binaryFormatterBase = new SatelliteInformation();
				break;
			case 6:
				binaryFormatterBase = new SerialPortSetupInformation();
				break;
			case 7:
				binaryFormatterBase = new OtherDebuggingDataInformation();
				break;
			case 8:
				binaryFormatterBase = new DebuggingInformation();
				break;
			case 14:
				binaryFormatterBase = new CommandAcknowledgementInformation();
				break;
			case 15:
				binaryFormatterBase = new CommandNacknowledgementInformation();
				break;
			case 16:
			case 17:
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
				binaryFormatterBase = new BinaryQuery(msgType);
				break;
			case 128:
				binaryFormatterBase = new SetSerialPortParameters();
				break;
			case 129:
				binaryFormatterBase = new SwitchToNMEAProtocol();
				break;
			case 130:
				binaryFormatterBase = new UploadAlmanac();
				break;
			case 131:
				binaryFormatterBase = new UploadEphemeris();
				break;
			case 132:
				binaryFormatterBase = new DopMaskControl();
				break;
			case 133:
				binaryFormatterBase = new SetElevationMask();
				break;
			case 134:
				binaryFormatterBase = new SetCNOMask();
				break;
			case 135:
				binaryFormatterBase = new SetNavigationMode();
				break;
			case 136:
				binaryFormatterBase = new PowerManagement();
				break;
			case 137:
				binaryFormatterBase = new FirmwareUpdate();
				break;
			case 138:
				binaryFormatterBase = new ResetConfiguration();
				break;
			case 139:
				binaryFormatterBase = new SetBinaryMessageOutputRate();
				break;
			case 140:
				binaryFormatterBase = new SetDebugLevel();
				break;
			default:
				return null;
			}
			// The whole frame, including the two leading bytes, is stored on the object before
			// Decode is called on it.
			binaryFormatterBase.SetMessageSentence(sentence);
			binaryFormatterBase.Decode();
			return binaryFormatterBase;
		}

		public static byte[] Encode(BaseFormatter formatter)
		{
			// Null is an error, but a formatter from another family, such as an NMEA formatter,
			// just yields null.
			if (formatter == null)
			{
				throw new ArgumentNullException();
			}
			if (!(formatter is BinaryFormatterBase))
			{
				return null;
			}
			BinaryFormatterBase binaryFormatterBase = formatter as BinaryFormatterBase;
			// Encode runs first and MessageSentence is read afterwards, so the returned array is
			// whatever the formatter holds once Encode finishes.
			binaryFormatterBase.Encode();
			return binaryFormatterBase.MessageSentence();
		}
	}
}
