/* A stand-in for the game's native key library "deskey", which can't be had here.
 * It holds test keys of its own, not the game's: byte i (0 to 7) of each 8-byte DES key. */
static const unsigned char res_key[8] = { 0x3A, 0x91, 0x5C, 0xE2, 0x17, 0x6B, 0xD4, 0x8F };
static const unsigned char index_key[8] = { 0x6E, 0x25, 0xB9, 0x40, 0xF3, 0x1D, 0x87, 0xC8 };

int GetResKey(int i)
{
    return (i >= 0 && i < 8) ? res_key[i] : 0;
}

int GetIndexKey(int i)
{
    return (i >= 0 && i < 8) ? index_key[i] : 0;
}
