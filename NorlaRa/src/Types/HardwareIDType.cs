/*
 * Names the hardware source for a machine identifier, such as DiskSerial.
 */
namespace NorlaRa.Types
{
    public enum HardwareIDType
    {
        DiskSignature,
        DiskSerial
    }
}
