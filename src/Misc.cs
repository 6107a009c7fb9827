/*
 * Two static byte helpers with no shared state: one finds a byte pattern inside a buffer, and one
 * drains a stream into a new array.
 */
using System;
using System.IO;

namespace Contents
{
    class Misc
    {
        /// <summary>
        /// Returns the first offset at or after startIndex where searchFor occurs in full, or -1.
        /// searchFor must hold at least one byte, because its first byte is read before any length
        /// check.
        /// </summary>
        public static int IndexOf(byte[] searchWithin, byte[] searchFor, int startIndex)
        {
            // index counts how many bytes of searchFor have matched so far, starting at startPos.
            int index = 0;
            int startPos = Array.IndexOf(searchWithin, searchFor[0], startIndex);

            if (startPos != -1)
            {
                // If the buffer ends partway through a match, the loop exits and -1 is returned.
                while ((startPos + index) < searchWithin.Length)
                {
                    if (searchWithin[startPos + index] == searchFor[index])
                    {
                        index++;
                        if (index == searchFor.Length)
                        {
                            return startPos;
                        }
                    }
                    else
                    {
                        // On a mismatch, the search moves to the next copy of the first byte after
                        // the current candidate and starts matching again. For example, with
                        // pattern 1,2 in buffer 1,1,2, the candidate at 0 fails at the second
                        // byte, and the candidate at 1 then matches, returning 1.
                        startPos = Array.IndexOf<byte>(searchWithin, searchFor[0], startPos + 1);
                        if (startPos == -1)
                        {
                            return -1;
                        }
                        index = 0;
                    }
                }
            }

            return -1;
        }

        public static byte[] ToByteArray(Stream stream)
        {
            // Reads in 32,768-byte chunks from the stream's current position, and stops when Read
            // returns zero or less.
            byte[] buffer = new byte[32768];
            using (MemoryStream ms = new MemoryStream())
            {
                while (true)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                    {
                        return ms.ToArray();
                    }
                    ms.Write(buffer, 0, read);
                }
            }
        }

    }
}
