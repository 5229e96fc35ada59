/*
 * Parses the signature definitions embedded as an XML resource into a static dictionary keyed by
 * file type ID. Each child of the root is either an Update element, whose text is kept in update,
 * or a file type with Ext, FileType, ID, Enable and Signatures children. Each signature gives hex
 * Bytes and a decimal Offset. Parsing happens once, on the first LoadSignatures call, and also
 * records the largest offset and the longest single signature seen.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace FileRecovery.Classes
{
    public class Signatures
    {
        /// <summary>
        /// Null until the first load; after that it holds every parsed type except those with an
        /// empty byte pattern.
        /// </summary>
        public static Dictionary<int, FileSignatures> SignaturesList;

        public class FileSignatures
        {
            public String originalext { get; set; }
            public String filetype { get; set; }
            public String extension { get; set; }
            public String group { get; set; }
            public Int32 ID { get; set; }
            public bool Enabled { get; set; }
            public List<Signature> signatures { get; set; }
        }

        public class Signature
        {
            public int offset { get; set; }
            public byte[] bytes { get; set; }
        }

        public static string update = "";

        static long maxoffset = 0;
        static long maxsignature = 0;
        /// <summary>
        /// Adds the largest offset to the longest signature, which may come from different types:
        /// offset 4 in one type and a 10-byte pattern in another give 14.
        /// </summary>
        public static long MaxOffsetAndSignatures
        {
            get { return maxoffset + maxsignature; }
        }

        /// <summary>
        /// Reads two hex digits per byte, so "0A1B" gives {0x0A, 0x1B}. An odd length returns an
        /// empty array, and a non-hex digit makes Convert.ToByte throw FormatException.
        /// </summary>
        public static byte[] StringToByteArray(string hex, string ext)
        {
            if (hex.Length % 2 > 0)
            {
                return new byte[0];
            }


            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return bytes;
        }

        public static void LoadSignatures()
        {
            if (SignaturesList != null)
                return;

            ReadSignatures();
        }

        static void ReadSignatures()
        {
            if (SignaturesList == null)
                SignaturesList = new Dictionary<int, FileSignatures>();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(FileRecovery.Properties.Resources.signatures);

            foreach (XmlNode xn in xmlDoc.DocumentElement.ChildNodes)
            {
                if (xn.Name == "Update")
                {
                    update = xn.InnerText;
                    continue;
                }

                FileSignatures tmp = new FileSignatures();
                tmp.signatures = new List<Signature>();

                bool hasEmptyBytes = false;

                foreach (XmlNode xn2 in xn.ChildNodes)
                {
                    if (xn2.Name == "Ext")
                    {
                        // Stored lower-case with a leading dot; FullScan strips the dot with
                        // Substring(1) before its enabled-extension check.
                        tmp.extension = "." + xn2.InnerText.ToLower();
                    }
                    if (xn2.Name == "FileType")
                    {
                        tmp.filetype = xn2.InnerText;
                    }
                    if (xn2.Name == "ID")
                    {
                        tmp.ID = Convert.ToInt32(xn2.InnerText);
                    }
                    if (xn2.Name == "Enable")
                    {
                        // Only the exact text 0 disables; any other text, including empty,
                        // enables.
                        tmp.Enabled = xn2.InnerText == "0" ? false : true;
                    }
                    if (xn2.Name == "Signatures")
                    {
                        foreach (XmlNode xn3 in xn2.ChildNodes)
                        {
                            Signature sig = new Signature();

                            Int64 signatureLength = 0;

                            foreach (XmlNode xn4 in xn3.ChildNodes)
                            {
                                if (xn4.Name == "Bytes")
                                {
                                    sig.bytes = StringToByteArray(xn4.InnerText, tmp.extension);
                                    signatureLength += sig.bytes.Length;
                                    // An empty result from odd-length hex marks the whole type for
                                    // exclusion below.
                                    if (sig.bytes.Length == 0)
                                        hasEmptyBytes = true;
                                }

                                if (xn4.Name == "Offset")
                                {
                                    sig.offset = Convert.ToInt32(xn4.InnerText);
                                    if (maxoffset < sig.offset)
                                        maxoffset = sig.offset;
                                }
                            }

                            tmp.signatures.Add(sig);
                            if (maxsignature < signatureLength)
                                maxsignature = signatureLength;
                        }
                    }

                }
                // IDs must be unique: a repeated ID makes Dictionary.Add throw ArgumentException,
                // which stops loading.
                if (!hasEmptyBytes)
                    SignaturesList.Add(tmp.ID, tmp);
            }
        }

    }
}
