/*
 * Each member's value equals the number in its name, in steps of 16 from 16 to 240, so casting a
 * member to short gives that number. No member is zero, so a default value of this type names no
 * size.
 */
namespace Author.GlobalConf
{
    public enum FLASH_BLOCK_SIZE_TYPE : short
    {
        FLASH_BLOCK_SIZE_16 = 0x00000010,
        FLASH_BLOCK_SIZE_32 = 0x00000020,
        FLASH_BLOCK_SIZE_48 = 0x00000030,
        FLASH_BLOCK_SIZE_64 = 0x00000040,
        FLASH_BLOCK_SIZE_80 = 0x00000050,
        FLASH_BLOCK_SIZE_96 = 0x00000060,
        FLASH_BLOCK_SIZE_112 = 0x00000070,
        FLASH_BLOCK_SIZE_128 = 0x00000080,
        FLASH_BLOCK_SIZE_144 = 0x00000090,
        FLASH_BLOCK_SIZE_160 = 0x000000A0,
        FLASH_BLOCK_SIZE_176 = 0x000000B0,
        FLASH_BLOCK_SIZE_192 = 0x000000C0,
        FLASH_BLOCK_SIZE_208 = 0x000000D0,
        FLASH_BLOCK_SIZE_224 = 0x000000E0,
        /// <summary>
        /// 0xF0 is 240, the largest multiple of 16 below 256.
        /// </summary>
        FLASH_BLOCK_SIZE_240 = 0x000000F0,
    }
}
