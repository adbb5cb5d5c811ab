/*
 * Returns false when the file's companion .signature file is absent; otherwise it verifies the
 * signature using a SHA1 digest.
 */
using System;
using System.IO;
using System.Xml.Schema;
using System.Security.Cryptography;


namespace SYMETRO.Utilities
{
    public class SYMETROSignatureFile
    {
        public static Boolean CheckFileSignature(string filename)
        {
            string signaturename = filename + ".signature";

            if (!File.Exists(signaturename))
                return false;

            return SignatureChecker.CheckSignatureFile(filename, "SHA1");
        }

    }
}
