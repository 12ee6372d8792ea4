/*
 * Single-bit unsigned masks for flag sets. Each BIT_FLAG_N equals N, which is 1 shifted left by
 * its bit index, and together they cover all 32 bits of a uint.
 */
namespace Qualaro.Utils
{
    /// <summary>
    /// 汎用定数定義
    /// </summary>
    public static class QUALARO_Define
    {
        /// <summary>
        /// ビットフラグ定義
        /// </summary>
        public const uint BIT_FLAG_1    = 0x00000001;
        /// <summary>
        /// Flags combine with | and are tested with &amp;: for example, BIT_FLAG_2 | BIT_FLAG_8 is
        /// 0x0A, and (0x0A &amp; BIT_FLAG_8) != 0 is true.
        /// </summary>
        public const uint BIT_FLAG_2    = 0x00000002;
        public const uint BIT_FLAG_4    = 0x00000004;
        public const uint BIT_FLAG_8    = 0x00000008;
        public const uint BIT_FLAG_16   = 0x00000010;
        public const uint BIT_FLAG_32   = 0x00000020;
        public const uint BIT_FLAG_64   = 0x00000040;
        public const uint BIT_FLAG_128  = 0x00000080;
        public const uint BIT_FLAG_256  = 0x00000100;
        public const uint BIT_FLAG_512  = 0x00000200;
        public const uint BIT_FLAG_1024 = 0x00000400;
        public const uint BIT_FLAG_2048 = 0x00000800;
        public const uint BIT_FLAG_4096 = 0x00001000;
        public const uint BIT_FLAG_8192 = 0x00002000;
        public const uint BIT_FLAG_16384 = 0x00004000;
        public const uint BIT_FLAG_32768 = 0x00008000;
        /// <summary>
        /// Each name gives the decimal value and the hex gives the bit: 65536 is 0x10000, bit 16.
        /// </summary>
        public const uint BIT_FLAG_65536 = 0x00010000;
        public const uint BIT_FLAG_131072 = 0x00020000;
        public const uint BIT_FLAG_262144 = 0x00040000;
        public const uint BIT_FLAG_524288 = 0x00080000;
        public const uint BIT_FLAG_1048576 = 0x00100000;
        public const uint BIT_FLAG_2097152 = 0x00200000;
        public const uint BIT_FLAG_4194304 = 0x00400000;
        public const uint BIT_FLAG_8388608 = 0x00800000;
        public const uint BIT_FLAG_16777216 = 0x01000000;
        public const uint BIT_FLAG_33554432 = 0x02000000;
        public const uint BIT_FLAG_67108864 = 0x04000000;
        public const uint BIT_FLAG_134217728 = 0x08000000;
        public const uint BIT_FLAG_268435456 = 0x10000000;
        public const uint BIT_FLAG_536870912 = 0x20000000;
        public const uint BIT_FLAG_1073741824 = 0x40000000;
        /// <summary>
        /// The top bit, 2^31. It fits only because the constants are uint, since int stops at
        /// 0x7FFFFFFF.
        /// </summary>
        public const uint BIT_FLAG_2147483648 = 0x80000000;
    }
}
