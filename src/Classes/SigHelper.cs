/*
 * Matches raw sector bytes against the loaded file signatures. The static constructor keeps only
 * file types whose signatures all lie inside the first 512 bytes, then builds per-byte lookup
 * tables of type IDs. CheckForSignatures uses the first two bytes at a sector start to pick
 * candidates from those tables, then compares each candidate's full signature bytes. FullScan
 * calls it once per cluster start and takes the first ID returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FileRecovery.Classes
{
    public static class SigHelper
    {
        /// <summary>
        /// Maps each byte value to the IDs of types whose signature allows that value at position
        /// 0. A type with no signature covering position 0 is listed under all 256 values.
        /// </summary>
        public static Dictionary<byte, List<int>> FirstSignatures { get; set; }
        public static Dictionary<byte, List<int>> SecondSignatures { get; set; }
        public static Dictionary<byte, List<int>> SignaturesFor3 { get; set; }
        public static Dictionary<byte, List<int>> SignaturesFor4 { get; set; }
        public static Dictionary<int, Signatures.FileSignatures> FileSignatures { get; set; }        

        static SigHelper()
        {
            FirstSignatures = new Dictionary<byte, List<int>>();
            SecondSignatures = new Dictionary<byte, List<int>>();
            SignaturesFor3 = new Dictionary<byte, List<int>>();
            SignaturesFor4 = new Dictionary<byte, List<int>>();
            FileSignatures = new Dictionary<int, Signatures.FileSignatures>();

            // Fills Signatures.SignaturesList if it is still null.
            Signatures.LoadSignatures();

            foreach (KeyValuePair<int, Signatures.FileSignatures> kvp in Signatures.SignaturesList)
            {
                bool fitsInSector = true;
                foreach (Signatures.Signature s in kvp.Value.signatures)
                {
                    // A type is kept only if offset plus length is at most 512: 4 bytes at offset
                    // 508 end at 512 and are kept, while 5 bytes there are not.
                    if (s.bytes.Length + s.offset > 512)
                    {
                        fitsInSector = false;
                    }
                }
                if (fitsInSector)
                {
                    FileSignatures.Add(kvp.Key, kvp.Value);
                }

            }

            Console.WriteLine("Total signatures: " + FileSignatures.Count.ToString());


            for (int i = 0; i < 256; i++)
            {
                FirstSignatures[(byte)i] = new List<int>();
                SecondSignatures[(byte)i] = new List<int>();
                SignaturesFor3[(byte)i] = new List<int>();
            }

            // Each table entry lists IDs in FileSignatures enumeration order, which becomes the
            // order of CheckForSignatures results.
            for (int i = 0; i < 256; i++)
            {
                byte bt = (byte)i;
                foreach (Signatures.FileSignatures fs in FileSignatures.Values)
                {
                    if (IsSignatureValidForByte(fs, 0, bt))
                    {
                        FirstSignatures[bt].Add(fs.ID);
                    }
                    if (IsSignatureValidForByte(fs, 1, bt))
                    {
                        SecondSignatures[bt].Add(fs.ID);
                    }
                    if (IsSignatureValidForByte(fs, 2, bt))
                    {
                        SecondSignatures[bt].Add(fs.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Calling this empty method runs the static constructor, so the tables can be built before
        /// the first scan.
        /// </summary>
        public static void Init()
        {
            
        }

        /// <summary>
        /// Returns true unless some signature covers the position with a different byte; positions
        /// outside every signature accept any byte. For a signature {0xAA, 0xBB} at offset 1,
        /// position 1 accepts only 0xAA and position 0 accepts anything.
        /// </summary>
        static bool IsSignatureValidForByte(Signatures.FileSignatures sig, int offset, byte b)
        {
            int o = 0;
            foreach (Classes.Signatures.Signature sigSet in sig.signatures)
            {
                o = offset - sigSet.offset;
                if ((o >= 0 && o < sigSet.bytes.Length)
                    && (b != sigSet.bytes[o]))
                {
                    return false;
                }
            }

            return true;
        }
        static bool IsSignatureValidForBytes(Signatures.FileSignatures sig, int offset, byte firstbyte, byte secondbyte)
        {
            int o = 0;
            foreach (Classes.Signatures.Signature sigSet in sig.signatures)
            {
                o = offset - sigSet.offset;
                    if ((o >= 0 && o < sigSet.bytes.Length)
                        && (firstbyte != sigSet.bytes[o]))
                    {
                        return false;
                    }
                o++;
                    if ((o >= 0 && o < sigSet.bytes.Length)
                        && (secondbyte != sigSet.bytes[o]))
                    {
                        return false;
                    }
            }

            return true;
        }

        /// <summary>
        /// fileOffset is the index of a sector start within bytes. Returns the matching IDs, or an
        /// empty list if none match.
        /// </summary>
        public static List<int> CheckForSignatures(byte[] bytes, UInt32 fileOffset)
        {
            List<int> signatureList = new List<int>();
            

            foreach (int k in GetFirstBytesSignatures(bytes, fileOffset))
            {
                if (CheckFileSignature(FileSignatures[k], bytes, fileOffset))
                {
                    signatureList.Add(k);
                }
            }
            
            return signatureList;
        }

        static List<int> GetFirstBytesSignatures(byte[] bytes, UInt32 fileOffset)
        {
            List<int> defaultRes = new List<int>();

            // Candidates must appear in both the first-byte and second-byte lists; bytes must hold
            // at least fileOffset + 2 entries.
            foreach (int i in FirstSignatures[bytes[fileOffset]])
            {
                if (SecondSignatures[bytes[fileOffset + 1]].Contains(i))
                    defaultRes.Add(i);
            }

            return defaultRes;
        }

        static bool CheckFileSignature(Classes.Signatures.FileSignatures sig, byte[] bytes, UInt32 fileOffset)
        {
            foreach (Classes.Signatures.Signature sigSet in sig.signatures)
            {
                for (int i = 0; i < sigSet.bytes.Length; i++)
                {
                    // Signature byte i is compared at fileOffset + signature offset + i.
                    if (bytes[(UInt64)fileOffset + (UInt32)i + (UInt64)sigSet.offset] != sigSet.bytes[i])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

    }
}
