/*
 * Numeric device-kind codes: unknown, ralraLor, mainboard and lcd take 0xFF down to 0xFC, and the
 * exp and tukan kinds share 0x01 to 0x10, each code used once.
 */
namespace RalraLor
{
    public enum DevType
    {
        unknown = 0xFF,

        ralraLor = 0xFE,
        mainboard   = 0xFD,
        lcd         = 0xFC,

        expInputsBuiltin = 0x04,

        expComplementaryOutputs = 0x01,
        expVdeophone            = 0x02,
        expOutputsAC            = 0x03,
        
        expGsm    = 0x05,
        expCctv   = 0x06,
        expInputs = 0x07,
        expOutputsOC = 0x08,
        expWnx       = 0x09,
        expTukan     = 0x0C,

        tukanLights      = 0x0A,
        tukanRelay       = 0x0B,
        tukanBlinds      = 0x0D,
        tukanTemperature = 0x0E,
        tukanInputs      = 0x0F,
        tukanRelayDouble = 0x10
    };
}
