/*
 * Builds the decoder and serial-port sender that match the process-wide settings read from
 * GlobalType. CreateDecoder chooses by IOType alone and throws when it has no match, while
 * CreateSerialPortSender also checks DataType and returns null when it has no match, so callers
 * must test its result.
 */
using System;
using TelroVik.Utility.Decode;
using TelroVik.Utility.Global;
using TelroVik.Utility.Send;

namespace TelroVik.Utility.Creator
{
    public static class EngineCreator
    {
        public static DecoderBase CreateDecoder()
        {
            switch (GlobalType.IOType)
            {
                case(IOType.SerialPort):
                    return new SerialPortDataDecoder();
                case(IOType.File):
                    return new FileDataDecoder();
                default:
                    // Any IOType other than SerialPort or File ends here.
                    throw new NotSupportedException();
            }
        }

        public static SerialPortDataSender CreateSerialPortSender()
        {
            switch (GlobalType.IOType)
            {
                case (IOType.SerialPort):
                    switch (GlobalType.DataType)
                    {
                        case (DataType.NMEA):
                            return new SerialPortNMEASender();
                        case (DataType.Binary):
                            return new SerialPortBinarySender();
                        default:
                            break;
                    }
                    break;
                case (IOType.File):
                default:
                    break;
            }
            // Reached for File input, for any other IOType, and for a DataType other than NMEA or
            // Binary.
            return null;
        }
    }
}
