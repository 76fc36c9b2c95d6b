namespace RenriNix.Desktop.Services
{
    /// <summary>
    /// CRC-8 (polynomial x^8 + x^2 + x + 1, initial value 0) of the control-board messages.
    /// </summary>
    public static class Crc8
    {
        private const byte Polynomial = 0x07;

        public static byte CalcCrc8(byte[] data)
        {
            byte crc = 0;
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ Polynomial) : (byte)(crc << 1);
                }
            }
            return crc;
        }
    }
}
