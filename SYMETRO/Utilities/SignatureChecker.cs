/*
 * Verifies a detached RSA signature over a file. The file is hashed with the named algorithm, and
 * the digest is checked against the bytes of the companion filename.signature file using a public
 * key read from an embedded resource. CheckSignatureFile is the entry point; the protected helpers
 * choose the hash, load the key and run the PKCS#1 verification.
 */
using System;
using System.IO;
using System.Xml.Schema;
using System.Security.Cryptography;


namespace SYMETRO.Utilities
{
    public class SignatureChecker
    {
        public static bool CheckSignatureFile(string filename, string hashAlgorithm)
        {
            bool isValid = false;

            FileStream hashKeyFile = new FileStream(filename, FileMode.Open, FileAccess.Read);
            // Both files must exist; a missing one makes the FileStream constructor throw rather
            // than return false.
            FileStream signatureKeyFile = new FileStream(filename + ".signature", FileMode.Open, FileAccess.Read);

            // The whole signature file is taken as the signed digest, so it has to contain only
            // the raw signature bytes.
            byte[] sig = new byte[signatureKeyFile.Length];
            signatureKeyFile.Read(sig, 0, (int)signatureKeyFile.Length);
            isValid = VerifySignature(SignatureChecker.ComputeHash(hashKeyFile, hashAlgorithm), sig, hashAlgorithm);

            signatureKeyFile.Close();
            hashKeyFile.Close();
            return isValid;
        }

        /// <summary>
        /// hashValue has to be a digest made by the algorithm named in hashAlgorithm, because the
        /// deformatter checks the signature against that algorithm's identifier.
        /// </summary>
        protected static bool VerifySignature(byte[] hashValue, byte[] signedHashValue, string hashAlgorithm)
        {
            bool isValid = false;
            RSACryptoServiceProvider rsa;
            try
            {
                // Create RSA signing key / checking key
                rsa = new RSACryptoServiceProvider();
            }
            catch
            {
                // Creation is retried, first with the user key store and then with the machine key
                // store, and the last failure is rethrown. UseMachineKeyStore is static, so the
                // setting that succeeds stays in effect for later RSACryptoServiceProvider
                // instances in the process.
                try
                {
                    RSACryptoServiceProvider.UseMachineKeyStore = false;
                    rsa = new RSACryptoServiceProvider();
                }
                catch
                {
                    try
                    {
                        RSACryptoServiceProvider.UseMachineKeyStore = true;
                        rsa = new RSACryptoServiceProvider();
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            // Loads the RSA key from the XML string in PublicKey; verification needs only the
            // public parameters.
            rsa.FromXmlString(PublicKey);
            RSAPKCS1SignatureDeformatter rsaSigner = new RSAPKCS1SignatureDeformatter(rsa);
            rsaSigner.SetHashAlgorithm(hashAlgorithm);
            if (rsaSigner.VerifySignature(hashValue, signedHashValue))
            {
                isValid = true;
            }
            return isValid;
        }

        protected static string PublicKey
        {
            get
            {
                // An instance is made only to reach its assembly. The resource base name is that
                // assembly's name plus .keys, and its entry named public supplies the key.
                SignatureChecker bconstants = new SignatureChecker();
                System.Reflection.Assembly assembly = bconstants.GetType().Assembly;
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager(assembly.GetName().Name + ".keys", assembly);
                return rm.GetString(@"public");
            }
        }
        /// <summary>
        /// Matching ignores case, so sha256 becomes SHA256; null, empty or unrecognised names fall
        /// back to MD5. size receives the digest length in bits, for example 256 for SHA256, which
        /// is 32 bytes.
        /// </summary>
        protected static HashAlgorithm GetAlgorithm(string hashAlgorithm, ref int size)
        {
            HashAlgorithm hash = null;
            if (hashAlgorithm == null) hashAlgorithm = "";
            switch (hashAlgorithm.ToUpper())
            {
                case "SHA1":
                    hash = new SHA1Managed();
                    size = 160;
                    break;
                case "SHA256":
                    hash = new SHA256Managed();
                    size = 256;
                    break;
                case "SHA384":
                    hash = new SHA384Managed();
                    size = 384;
                    break;
                case "SHA512":
                    hash = new SHA512Managed();
                    size = 512;
                    break;
                default:
                    hash = new MD5CryptoServiceProvider();
                    size = 128;
                    break;
            }
            return hash;
        }
        ///<summary>
        ///Create a hash value based on a stream
        ///</summary>
        ///<param name="stream">Stream to create the hash from</param>
        ///<param name="hashAlgorithm">Hash algorithm to use</param>
        ///<returns>A byte[] contining the hash value</returns>
        ///<remarks>Each hash algorithm produces a differently sized hash value:
        ///HashAlgorithm.MD5 = 16 bytes
        ///HashAlgorithm.SHA1 = 20 bytes
        ///HashAlgorithm.SHA256 = 32 bytes
        ///HashAlgorithm.SHA384 = 48 bytes
        ///HashAlgorithm.SHA512 = 64 bytes
        /// </remarks>
        protected static byte[] ComputeHash(System.IO.Stream stream, string hashAlgorithm)
        {
            // The hash reads the stream from its current position to the end.
            int size = 0;
            HashAlgorithm hash = GetAlgorithm(hashAlgorithm, ref size);
            return hash.ComputeHash(stream);
        }


    }
    }
