/*
 * Memory-check codes: an in/out-of-bounds result, type flags, and map indexes 0 to 2.
 */
namespace RalraLor
{
    public enum bcmem_check_t
    {
        BCMEM_CHECK_OUT_OF_BOUNDS = 0x00,
        BCMEM_CHECK_IN_BOUNDS = 0x01,
        /// <summary>
        /// Equals the three type flags combined: 0x10 | 0x20 | 0x40.
        /// </summary>
        BCMEM_CHECK_TYPES = 0x70,
        BCMEM_CHECK_TYPE_CODE = 0x10,
        BCMEM_CHECK_TYPE_RAM = 0x20,
        BCMEM_CHECK_TYPE_DATA = 0x40,

        BCMEM_MAP_CODE = 0,
        BCMEM_MAP_RAM = 1,
        BCMEM_MAP_DATA = 2
    }
}
