/*
 * Converts between bytes and Base32 text using the A–Z, 2–7 alphabet, padded with '=' to whole
 * 8-character blocks. Encode walks the input as a bit stream and emits one symbol per 5 bits.
 * Decode reverses this by packing 5-bit symbols into 8-bit bytes, then trims the result by the
 * number of padding characters. The string overloads map each character to one byte: input
 * characters must be 0–255, and decoded bytes must be 0x20 or higher. The class holds no state.
 */
using System;
using System.Linq;
using System.Text;
using LORDALIX.Logging;

namespace LORDALIX.Security
{
    public static class cBase32
    {

        private const int IN_BYTE_SIZE = 8;
        private const int OUT_BYTE_SIZE = 5;

        private static char[] alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".ToCharArray();

        /// <summary>
        /// index is the bit position (0–7) in the current byte where the next 5-bit digit starts,
        /// and i advances once a byte is used up. A null array throws on data.Length, and an empty
        /// array gives an empty string.
        /// </summary>
        public static string Encode(byte[] data)
        {
            int i = 0, index = 0, digit = 0;
            int currByte, nextByte;

            StringBuilder base32 = new StringBuilder((data.Length + 7) * IN_BYTE_SIZE / OUT_BYTE_SIZE);

            while (i < data.Length)
            {
                currByte = (data[i] >= 0) ? data[i] : (data[i] + 256);

                /* Is the current digit going to span a byte boundary? */
                if (index > (IN_BYTE_SIZE - OUT_BYTE_SIZE))
                {
                    // A digit starting past bit 3 needs bits from the next byte, and past the end
                    // of the data those bits are zeros. For index 6, the low 2 bits of this byte
                    // are shifted left by 3 and joined with the top 3 bits of the next byte.
                    if ((i + 1) < data.Length)
                        nextByte = (data[i + 1] >= 0) ? data[i + 1] : (data[i + 1] + 256);
                    else
                        nextByte = 0;

                    digit = currByte & (0xFF >> index);
                    index = (index + OUT_BYTE_SIZE) % IN_BYTE_SIZE;
                    digit <<= index;
                    digit |= nextByte >> (IN_BYTE_SIZE - index);
                    i++;
                }
                else
                {
                    // Otherwise the digit lies inside the byte. At index 0 the top 5 bits are
                    // taken by shifting right 3; at index 3 the low 5 bits are taken, index wraps
                    // to 0, and the next byte begins.
                    digit = (currByte >> (IN_BYTE_SIZE - (index + OUT_BYTE_SIZE))) & 0x1F;
                    index = (index + OUT_BYTE_SIZE) % IN_BYTE_SIZE;
                    if (index == 0)
                        i++;
                }
                base32.Append(alphabet[digit]);
            }

            // Pads to the next multiple of 8 characters. One byte yields 2 symbols plus 6 '=', two
            // bytes 4 plus 4, three bytes 5 plus 3, four bytes 7 plus 1, and five bytes exactly 8
            // with no padding.
            if (base32.Length % 8 != 0)
            {
                int j = (base32.Length / 8) * 8 + 8;
                while (base32.Length < j)
                {
                    base32.Append('=');
                }
            }
            return base32.ToString();
        }

        /// <summary>
        /// Each character becomes one byte holding its code value. Any character above 255 makes
        /// the whole call return null, as does null or empty input.
        /// </summary>
        public static string Encode(string Secret)
        {
            if (string.IsNullOrEmpty(Secret)) return null;
            byte[] BinSekret = new byte[Secret.Length];
            for (int i = 0; i < Secret.Length; i++)
            {
                char c = Secret[i];
                if (c > 255)
                {
                    return null;
                }
                BinSekret[i] = (byte)c;
            }

            return Encode(BinSekret);
        }

        /// <summary>
        /// The length must be a multiple of 8 (Length × 5 divisible by 8), so unpadded text is
        /// rejected. Matching ignores case because the input is lowercased. The buffer starts at 5
        /// bytes per 8 symbols and is shortened when padding is found.
        /// </summary>
        public static byte[] Decode(string EncodedString)
        {
            if (string.IsNullOrEmpty(EncodedString)) return null;
            if ((EncodedString.Length * OUT_BYTE_SIZE) % IN_BYTE_SIZE != 0)
            {
                return null;
            }
            EncodedString = EncodedString.ToLower();
            string alphabet = "abcdefghijklmnopqrstuvwxyz234567";
            byte[] outBytes = new byte[EncodedString.Length * OUT_BYTE_SIZE / IN_BYTE_SIZE];
            int next = 0;
            // bits counts the free bits left in currByte.
            int bits = IN_BYTE_SIZE;
            int currByte = 0, digit;


            for (int i = 0; i < EncodedString.Length; ++i)
            {
                if ((digit = alphabet.IndexOf(EncodedString[i])) == -1)
                {
                    if (EncodedString[i] == '=')
                    {
                        // The first '=' must begin a run that reaches the end of the string. The
                        // run length sets how many bytes of the last 5-byte block are kept: 6 '='
                        // keep 1, 4 keep 2, 3 keep 3 and 1 keeps 4. Any other count returns null.
                        Int32 Paddings = 0;
                        for (; i < EncodedString.Length; i++)
                        {
                            if (EncodedString[i] != '=') { return null; }
                            Paddings++;
                        }
                        Int32 size;
                        switch (Paddings)
                        {
                            case 6:
                                size = outBytes.Length - 4;
                                break;
                            case 4:
                                size = outBytes.Length - 3;
                                break;
                            case 3:
                                size = outBytes.Length - 2;
                                break;
                            case 1:
                                size = outBytes.Length - 1;
                                break;
                            default:
                                return null;
                        }
                        byte[] outBytes2 = new byte[size];
                        for (int x = 0; x < size; x++)
                        {
                            outBytes2[x] = outBytes[x];

                        }
                        outBytes = outBytes2;
                    }

                    else
                    {
                        // Any other character outside the alphabet rejects the whole input.
                        return null;
                    }
                }
                else
                {
                    // While more than 5 bits are free, the digit is shifted into place. Otherwise
                    // its top bits complete the byte, which is written out, and its low bits start
                    // the next byte. For example, with 3 bits free, the digit's top 3 bits finish
                    // the byte, and its low 2 bits become bits 7–6 of the next one, leaving 6
                    // free.
                    if (bits > OUT_BYTE_SIZE)
                    {
                        digit <<= (bits - OUT_BYTE_SIZE);
                        currByte |= digit;
                        bits -= OUT_BYTE_SIZE;
                    }
                    else
                    {
                        currByte |= digit >> (OUT_BYTE_SIZE - bits);
                        outBytes[next++] = (byte)currByte;
                        currByte = digit << (IN_BYTE_SIZE - OUT_BYTE_SIZE + bits);
                        bits += IN_BYTE_SIZE - OUT_BYTE_SIZE;
                    }
                }
            }
            return outBytes;
        }

        /// <summary>
        /// Fails when Decode returns null or when any decoded byte is below 0x20, so control
        /// characters never reach DecodedString. Every other byte becomes the char with the same
        /// code.
        /// </summary>
        public static bool TryDecode(string EncodedString, out string DecodedString)
        {
            DecodedString = null;
            var Bytes = Decode(EncodedString);
            if (Bytes == null) return false;
            string Secret = "";
            for (int i = 0; i < Bytes.Length; i++)
            {
                byte b = Bytes[i];
                if (b < 0x20)
                {
                    return false;
                }
                Secret = Secret + ((char)b);
            }
            DecodedString = Secret;
            return true;
        }

        /// <summary>
        /// Removes only trailing '=' characters; a null argument throws.
        /// </summary>
        public static string Trim(string EncodedString)
        {
            return EncodedString.TrimEnd('=');
        }
    }
}
