using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace PribeRia
{
    /// <summary>
    /// Helpers for converting between UTF-8, ISO-8859-1 and the runtime's Encoding.Default, and for
    /// testing whether bytes form valid UTF-8.
    /// </summary>
    public static class EncodingTools
    {
        /// <summary>
        /// The encoder's default fallback replaces characters outside ISO-8859-1 with "?".
        /// Characters U+0000–U+00FF come back unchanged because Latin-1 maps them one to one.
        /// </summary>
        public static string UTFtoISO(string UTFString)
        {
            
            byte[] utfBytes = Encoding.UTF8.GetBytes(UTFString);
            byte[] isoBytes = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("ISO-8859-1"), utfBytes);
            return Encoding.GetEncoding("ISO-8859-1").GetString(isoBytes);
        }
        /// <summary>
        /// Tarkastaa onko kyseessa jo UTF8 merkistöllinen merkkijono vai ISO-8859-1, ja mahdollisesti konvertoi jälkimmäisestä edellisen merkistöön
        /// </summary>
        /// <param name="isoCandidate"></param>
        /// <param name="resetToISO88591">Onko lopputulos palautettava ISO-8859-1 merkistöön</param>
        public static string CheckISOtoUTF8(string isoCandidate, bool resetToISO88591)
        {
            //remove line changes
            isoCandidate = Regex.Replace(isoCandidate, "[\\u0000-\\u001F]", string.Empty);
            
            // The strip above removes tabs and every other code below U+0020, not only line
            // breaks. Detection then runs on the stripped string.
            if (IsUtf8(isoCandidate))
            {
                if (resetToISO88591)
                {
                    isoCandidate = EncodingTools.UTFtoISO(isoCandidate);

                    // Re-reads the UTF-8 bytes as Encoding.Default. When Default is UTF-8 (.NET
                    // Core and later) the string comes back unchanged. With a Windows-1252 ANSI
                    // code page, "ä" (C3 A4) becomes "Ã¤".
                    byte[] utfBytes = Encoding.UTF8.GetBytes(isoCandidate);
                    return Encoding.Default.GetString(utfBytes);
                }
            }
            else
            {
                // Same byte reinterpretation as the reset branch above.
                byte[] utfBytes = Encoding.UTF8.GetBytes(isoCandidate);
                return Encoding.Default.GetString(utfBytes);
            }
          
            // Reached only when the input is judged UTF-8 and no reset was asked for. The result
            // is the stripped input.
            return isoCandidate;
        }
        /// <summary>
        /// Tarkastaa onko merkkijono UTF8-merkistöllinen, ja jos ei, konvertoi sen automaattisesti siihen
        /// </summary>
        /// <param name="UTF8str"></param>
        public static string EnforceUTF8(string UTF8str)
        {
            //jos ei ole jo utf8-merkistöinen jonon alkua, yritetään konvertoida
            byte[] utfBytes = Encoding.UTF8.GetBytes(UTF8str);
            // Converts without any check. The result equals the input when Encoding.Default is
            // UTF-8; otherwise it differs for non-ASCII characters.
            return Encoding.Default.GetString(utfBytes);
        }
        /// <summary>
        /// Vaihtaa merkkijonon aksentilliset merkit non-aksenttisiksi (vain stringin sisällä)
        /// </summary>
        /// <param name="text"></param>
        public static string RemoveDiacritics(string text)
        {
            // FormD splits a precomposed letter into its base and combining marks, for example "é"
            // into "e" plus U+0301. Dropping NonSpacingMark keeps only "e". Letters with no
            // decomposition, such as "ø" or "ß", pass through unchanged.
            string normalized = text.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();

            foreach (var c in normalized)
            {
                var category = CharUnicodeInfo.GetUnicodeCategory(c);
                if (category != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }

            // FormC recomposes whatever sequences remain, so the result uses precomposed forms
            // where they exist.
            return sb.ToString().Normalize(NormalizationForm.FormC);

        }
        /// <summary>
        /// A leading apostrophe is Excel's text prefix, so "=1+1" or "007" stays text instead of
        /// becoming a formula or number. A null input yields just "'".
        /// </summary>
        public static string EscapeForExcel(string StringToCheck)
        {
            StringToCheck = "'" + StringToCheck;
            return StringToCheck;
        }


        /// <summary>
        /// Returns true if a string's bytes in the default code page are UTF-8 encoded; otherwise false
        /// </summary>
        /// <param name="checkString">String to test</param>
        /// <returns></returns>
        public static bool IsUtf8(string checkString)
        {
            // The verdict depends on Encoding.Default: the system ANSI code page on .NET
            // Framework, UTF-8 on .NET Core and later.
            var buffer = Encoding.Default.GetBytes(checkString);
            var ms = new MemoryStream(buffer);

            return IsUtf8(ms);
        }

        /// <summary>
        /// <para>Returns true if a String is UTF-8 encoded; otherwise false</para>
        /// <para>Checks the entire stream for UTF-8 encoded sequences.</para>
        /// <para>Note: This can be an expensive method to execute as the 
        /// entire stream may need to be checked</para>
        /// </summary>
        /// <param name="stream">Stream to test</param>
        /// <returns></returns>
        public static bool IsUtf8(Stream stream)
        {
            // Requires a seekable stream. Each pass rewinds and rereads into a buffer twice as
            // large, until a read returns fewer bytes than the buffer holds. A 4096-byte stream
            // takes two passes because the first read fills the buffer exactly.
            var bufferSize = 4096;
            byte[] buffer;
            int bytesRead;

            while (true)
            {
                buffer = new byte[bufferSize];
                stream.Seek(0, SeekOrigin.Begin);
                bytesRead = stream.Read(buffer, 0, bufferSize);

                if (bytesRead < bufferSize)
                {
                    break;
                }
                //otherwise, grow the buffer and try again
                buffer = null;
                bufferSize *= 2;
            }
            // Only the first bytesRead bytes are tested; the rest of the buffer is zero padding.
            return IsUtf8(buffer, bytesRead);
        }

        /// <summary>
        /// Test a buffer to see if it is a UTF-8 sequence
        /// </summary>
        /// <param name="buffer">Buffer to test</param>
        /// <returns></returns>
        /// <param name="length">Bytes to test</param>
        public static bool IsUtf8(byte[] buffer, int length)
        {
            var position = 0;
            var bytes = 0;

            // Because position < length, IsValid either fails or sets bytes to 1–4, so the loop
            // always advances.
            while (position < length)
            {
                if (!IsValid(buffer, position, length, ref bytes))
                {
                    return false;
                }
                position += bytes;
            }

            return true;
        }

        /// <summary>
        /// Determines whether the byte sequence is valid UTF-8 encoding
        /// </summary>
        /// <param name="buffer">Buffer to check</param>
        /// <param name="position">Start position with buffer</param>
        /// <param name="length">Length from start position to check</param>
        /// <param name="bytes">Number of bytes to check (set on method exit)</param>
        /// <returns>True if sequence is valid UTF-8, otherwise false</returns>
        public static bool IsValid(byte[] buffer, int position, int length, ref int bytes)
        {
            // length is an end index into buffer, not a count from position.
            if (length > buffer.Length)
            {
                throw new ArgumentException("Invalid length");
            }

            // Past the end counts as valid with zero bytes consumed.
            if (position > length - 1)
            {
                bytes = 0;
                return true;
            }

            var ch = buffer[position];

            //ASCII encoding (valid UTF-8)
            if (ch <= 0x7F)
            {
                bytes = 1;
                return true;
            }

            //2-byte encoding
            if (ch >= 0xc2 && ch <= 0xdf)
            {
                // Lead bytes C0 and C1 never reach this branch and fail at the end, since they
                // could only encode ASCII overlong. "ä" as C3 A4 passes here with bytes = 2.
                if (position > length - 2)
                {
                    bytes = 0;
                    return false;
                }

                if ((buffer[position + 1] < 0x80) || (buffer[position + 1] > 0xbf))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 2;
                return true;
            }

            //3-byte encoding
            if (ch == 0xe0)
            {
                if (position > length - 3)
                {
                    bytes = 0;
                    return false;
                }

                // After E0 the second byte must be A0–BF. Lower values would be overlong forms of
                // code points below U+0800.
                if ((buffer[position + 1] < 0xa0) || (buffer[position + 1] > 0xbf) ||
                    (buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 3;
                return true;
            }

            // For E1–EF, any continuation bytes in 80–BF are accepted.
            if ((ch >= 0xe1) && (ch <= 0xef))
            {
                if (position > length - 3)
                {
                    bytes = 0;
                    return false;
                }

                if ((buffer[position + 1] < 0x80) || (buffer[position + 1] > 0xbf) ||
                    (buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 3;
                return true;
            }

            if (ch == 0xf0)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }

                // After F0 the second byte must be 90–BF, which excludes overlong forms below
                // U+10000.
                if ((buffer[position + 1] < 0x90) || (buffer[position + 1] > 0xbf) ||
                    (buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf) ||
                    (buffer[position + 3] < 0x80) || (buffer[position + 3] > 0xbf))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 4;
                return true;
            }

            if (ch == 0xf4)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }

                // After F4 the second byte is capped at 8F, so the code point stays at or below
                // U+10FFFF.
                if ((buffer[position + 1] < 0x80) || (buffer[position + 1] > 0x8f) ||
                    (buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf) ||
                    (buffer[position + 3] < 0x80) || (buffer[position + 3] > 0xbf))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 4;
                return true;
            }

            if (ch >= 0xf1 && ch <= 0xf3)
            {
                if (position > length - 4)
                {
                    bytes = 0;
                    return false;
                }

                if ((buffer[position + 1] < 0x80) || (buffer[position + 1] > 0xbf) ||
                    (buffer[position + 2] < 0x80) || (buffer[position + 2] > 0xbf) ||
                    (buffer[position + 3] < 0x80) || (buffer[position + 3] > 0xbf))
                {
                    bytes = 0;
                    return false;
                }

                bytes = 4;
                return true;
            }

            // Bare continuation bytes 80–BF, C0, C1 and F5–FF start no valid sequence. ISO-8859-1
            // text usually fails here or on a continuation check: "ä" alone is E4, and a following
            // ASCII byte is below 80.
            return false;
        }
    }
}
