/*
 * Wraps a raw ushort strum mask; GetFrets iterates only its low five bits, so 0x23 yields the bits
 * of 0x03.
 */
namespace CHNetwork.Guitar
{
    public readonly struct CHStrumMask
    {
        private readonly ushort mask;

        private CHStrumMask(ushort mask)
        {
            this.mask = mask;
        }

        public static explicit operator CHStrumMask(ushort mask)
        {
            return new CHStrumMask(mask);
        }

        public NoteFlagBitIterator GetFrets()
        {
            return new NoteFlagBitIterator((ushort)(mask & 0x1F));
        }
    }
}
