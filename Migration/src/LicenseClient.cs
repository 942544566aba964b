/*
 * Checks a license key first against an encrypted license file in the application folder and, if
 * that fails, against a license server over HTTP, trying a list of mirror hosts when the first
 * reply starts with one particular marker. Each request carries the key plus a host fingerprint,
 * RSA-encrypted in 100-character blocks with the supplied public key and Base64-encoded into a
 * request header. The reply header is decrypted with a private key rebuilt from the XOR-masked
 * responseKey bytes. The one rsa instance is shared and its key changes during DownloadContent, so
 * each request method re-imports the public key before encrypting. ValidateLicense must run before
 * ReportToServer, because it sets serverUrl.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;


using ZALib;

sealed class LicenseClient
{
    /// <summary>
    /// Container settings for the shared provider; DecryptLicenseFile reuses them for its own
    /// provider.
    /// </summary>
    private CspParameters cspParameters;
    /// <summary>
    /// Holds the public key while a request is being encrypted and the response key after
    /// DownloadContent loads it to decrypt the reply.
    /// </summary>
    private RSACryptoServiceProvider rsa;

    /// <summary>
    ///  공개키의 반환값으로 Exponent와 Modulus값이 필요하다.
    /// </summary>
    private RSAParameters publicKey;

    /// <summary>
    ///  파일 로그의 사용여부
    /// </summary>
    private FileLogger logger;

    /// <summary>
    /// RSA key XML with every byte XORed with 80; DownloadContent unmasks it before decrypting a
    /// reply.
    /// </summary>
    private byte[] encodedResponseKey;

    /// <summary>
    /// 서버 URL
    /// </summary>
    private string serverUrl;

    /// <summary>
    /// Number of numbered mirror hosts tried after the primary host; ValidateLicense overwrites it
    /// with its count argument.
    /// </summary>
    private int mirrorCount = 10;

    /// <summary>
    /// Only stores the key material and logger; no file or network work happens until a validation
    /// or report call.
    /// </summary>
    public LicenseClient(byte[] exponent, byte[] modulus, byte[] responseKey, FileLogger fileLogger = null)
    {
        cspParameters = new CspParameters();
        // The container name comes from the current UTC time text, so clients created in different
        // seconds use different containers.
        cspParameters.KeyContainerName = DateTime.Now.ToUniversalTime().ToString();
        // Provider type 1 is the full RSA provider, and key number 1 is the key-exchange key,
        // which can encrypt and decrypt.
        cspParameters.ProviderType = 1;
        cspParameters.KeyNumber = 1;
        rsa = new RSACryptoServiceProvider(cspParameters);
        rsa.PersistKeyInCsp = true;
        publicKey = new RSAParameters();
        publicKey.Exponent = exponent;
        publicKey.Modulus = modulus;

        encodedResponseKey = responseKey;

        logger = fileLogger;
    }

    /// <summary>
    /// With no logger passed to the constructor, every log call is silently dropped.
    /// </summary>
    private void Log(string message)
    {
        if (logger != null)
        {
            logger.Write(message, ResourceStrings.ResolveString(-1686464934));
        }
    }

    /// <summary>
    /// Returns true when the local license file validates; otherwise it returns true when the first
    /// character of a server reply equals the accepted marker.
    /// </summary>
    public bool ValidateLicense(string host, string licenseKey, int count)
    {
        bool valid = false;
        string url = host + ResourceStrings.ResolveString(-1686465323);
        string key = licenseKey;
        char mode = 'P';
        // mirrorCount and serverUrl are set here; ReportToServer later posts to serverUrl.
        mirrorCount = count;
        serverUrl = url;

        valid = VerifyLocalLicense(licenseKey);
        if (!valid)
        {
            string result = DownloadContent(key, url, mode).Substring(0, 1);
            if (result == ResourceStrings.ResolveString(-1686466584))
            {
                valid = true;
            }
            else if (result == ResourceStrings.ResolveString(-1686449499))
            {
                // A second marker in the reply starts the mirror search, and the domain is
                // everything after the first dot: host "a.example.com" gives "example.com". With
                // count 3 the list holds one fixed host plus three hosts built as prefix + 0..2 +
                // infix + domain.
                int dotIndex = host.IndexOf('.', 0);
                // A host with no dot, or one starting with a dot, gives dotIndex ≤ 0, so no
                // mirrors are tried and the result stays false.
                if (dotIndex > 0)
                {
                    string domain = host.Substring(dotIndex + 1);
                    List<string> hosts = new List<string>();
                    hosts.Add(ResourceStrings.ResolveString(-1686449410));
                    for (int index = 0; index < mirrorCount; index++)
                    {
                        hosts.Add(ResourceStrings.ResolveString(-1686446813) + index.ToString() + ResourceStrings.ResolveString(-1686446788) + domain);
                    }
                    // Drops the first exact match of the original host, so it is not queried a
                    // second time.
                    hosts.Remove(host);
                    // Candidates are tried in list order; the first accepted reply stops the loop,
                    // and any other reply moves on to the next host.
                    foreach (string candidate in hosts)
                    {
                        url = candidate + ResourceStrings.ResolveString(-1686465323);
                        result = DownloadContent(key, url, mode).Substring(0, 1);
                        if (result == ResourceStrings.ResolveString(-1686466584))
                        {
                            valid = true;
                            break;
                        }
                    }


                }
               
            }
            
        }
        return valid;

    }

    /// <summary>
    /// The file must decrypt to at least three tab-separated fields: the key (compared ignoring
    /// case), a day count from 1 to 67892, and an issue date between a fixed lower bound and now.
    /// Any exception yields false.
    /// </summary>
    public bool VerifyLocalLicense(string licenseKey)
    {
        bool valid = false;
        try {
            string licensePath = AppDomain.CurrentDomain.BaseDirectory + ResourceStrings.ResolveString(-1686446844);
            if (File.Exists(licensePath))
            {
                string content = string.Empty;
                using (StreamReader reader = new StreamReader(licensePath))
                { 
                    content = reader.ReadToEnd();
                    reader.Close();
                }

                bool keyMatches = false;
                    bool dateValid = false;
                    bool daysValid = false;
                List<string> fields = DecryptLicenseFile(content);

                // Fewer than three fields means the content did not decrypt to the expected
                // layout; this is logged and the result stays false.
                if (fields.Count >= 3)
                {
                    keyMatches = licenseKey.Equals(fields[0].Trim(), StringComparison.OrdinalIgnoreCase);
                    int days = -1;
                    daysValid = int.TryParse(fields[1].Trim(), out days);
                    // A failed parse leaves days at 0, which falls outside 1..67892, so the range
                    // check alone decides daysValid.
                    daysValid = days >= 1 && days <= 67892;
                    var culture = System.Globalization.CultureInfo.CreateSpecificCulture(ResourceStrings.ResolveString(-1686446826));
                    var styles = System.Globalization.DateTimeStyles.None;
                    DateTime issued = DateTime.Parse(ResourceStrings.ResolveString(-1686446750), culture, styles);
                    string issuedText = fields[2].Trim();           
                    // TryParse replaces the initial value of issued; the range check on the next
                    // line decides dateValid.
                    dateValid = DateTime.TryParse(issuedText, culture, styles, out issued);
                    dateValid = issued >= DateTime.Parse(ResourceStrings.ResolveString(-1686446731), culture, styles) && issued <= DateTime.Now;
                    // Each check's outcome is logged as one of two marker strings.
                    Log(ResourceStrings.ResolveString(-1686446780) + (keyMatches ? ResourceStrings.ResolveString(-1686449499) : ResourceStrings.ResolveString(-1686446768)));
                    Log(ResourceStrings.ResolveString(-1686446760) + (daysValid ? ResourceStrings.ResolveString(-1686449499) : ResourceStrings.ResolveString(-1686446768)));
                    Log(ResourceStrings.ResolveString(-1686446684) + (dateValid ? ResourceStrings.ResolveString(-1686449499) : ResourceStrings.ResolveString(-1686446768)));
                    if (keyMatches)
                    {
                        if (daysValid)
                        {
                            if (dateValid)
                            {
                                    // Inclusive on the last day: with 30 days, today may be at
                                    // most 30 days after the issue date.
                                    valid = DateTime.Today <= issued.AddDays(days);
                            }
                            
                        }
                    }
                }
                else
                {
                    Log(ResourceStrings.ResolveString(-1686446672));
                }
            }
        }
        catch
        {
            valid = false;
        }
        return valid;
    }
    
    /// <summary>
    /// XORs the low byte of each character with the low byte of key, so 'A' (65) with ' ' (32)
    /// gives 'a' (97); high bytes of characters above 255 are lost.
    /// </summary>
    private string XorString(string text, char key)
    {
        string result = string.Empty;

        byte keyByte = (byte)key;
        for (int index = 0; index < text.Length; index++)
        {
            result += (char)((byte)text[index] ^ keyByte);
        }

        return result;
    }

    /// <summary>
    /// Texts of up to 100 characters become one RSA block with PKCS#1 v1.5 padding (false means no
    /// OAEP). Longer texts are split into 100-character chunks, and each cipher block is followed
    /// by the separator: 250 characters give blocks for 100, 100 and 50 characters, and 200 give
    /// two blocks.
    /// </summary>
    private string EncryptPayload(string text)
    {
        string result = string.Empty;
        byte[] plainBytes = Encoding.ASCII.GetBytes(text);
        byte[] cipherBytes = new byte[0];
        byte[] separator = Encoding.ASCII.GetBytes(ResourceStrings.ResolveString(-1686446660));

        if (text.Length > 100)
        {
            // Lengths are counted in characters, and ASCII encodes each character as one byte, so
            // every chunk is at most 100 bytes before encryption.
            int blockCount = text.Length / 100;
            int remainder = text.Length - blockCount * 100;
            byte[] block = new byte[0];
            for (int blockIndex = 0; blockIndex < blockCount; blockIndex++)
            {
                string chunk = text.Substring(blockIndex * 100, 100);
                block = rsa.Encrypt(Encoding.ASCII.GetBytes(chunk), false);
                Array.Resize(ref cipherBytes, block.Length + cipherBytes.Length);
                // After the resize the block always goes at the end; for the first block the array
                // is exactly one block long, so the end and 0 coincide.
                int offset = blockIndex == 0 ? 0 : cipherBytes.Length - block.Length;
                Buffer.BlockCopy(block, 0, cipherBytes, offset, block.Length);

                //간격 넣기
                Array.Resize(ref cipherBytes, separator.Length + cipherBytes.Length);
                Buffer.BlockCopy(separator, 0, cipherBytes, cipherBytes.Length - separator.Length, separator.Length );
                
            }
            if (remainder > 0)
            {
                string lastChunk = text.Substring(blockCount * 100);
                block = rsa.Encrypt(Encoding.ASCII.GetBytes(lastChunk), false);
                Array.Resize(ref cipherBytes, block.Length + cipherBytes.Length);
                Buffer.BlockCopy(block, 0, cipherBytes, cipherBytes.Length - block.Length, block.Length);

                //간격 넣기
                Array.Resize(ref cipherBytes, separator.Length + cipherBytes.Length);
                Buffer.BlockCopy(separator, 0, cipherBytes, cipherBytes.Length-separator.Length, separator.Length);
            }
        }
        else
        {
            // A single short block gets no trailing separator.
            cipherBytes = rsa.Encrypt(plainBytes, false);
            
        }

        result = System.Convert.ToBase64String(cipherBytes);

        return result;
    }



    /// <summary>
    /// Decodes Base64 and decrypts a single PKCS#1 v1.5 block; rsa must already hold the private
    /// response key.
    /// </summary>
    private string DecryptResponse(string text)
    {
        string result = string.Empty;

        byte[] data = System.Convert.FromBase64String(text);

        result = Encoding.UTF8.GetString(rsa.Decrypt(data, false));

        return result;
    }

    /// <summary>
    /// Returns a default resource string whenever the request, the response or the decryption
    /// fails, or when the reply has no matching header.
    /// </summary>
    public string DownloadContent(string payload, string url, char mode)
    {
        string result = ResourceStrings.ResolveString(-1686449530);
        string responseHeader = null;
        string decrypted = string.Empty;
        string requestHeader = ResourceStrings.ResolveString(-1686446709);

        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            Log(ResourceStrings.ResolveString(-1686446691) + url);

            IWebProxy proxy = request.Proxy;
            if (proxy != null)
            {
                proxy.Credentials = CredentialCache.DefaultCredentials;
                Log(ResourceStrings.ResolveString(-1686446607));
            }
            else
            {
                request.Credentials = CredentialCache.DefaultCredentials;
                Log(ResourceStrings.ResolveString(-1686446646));
            }
            // The timeout is 5000 ms, covering the request and the response.
            request.Timeout = 5000;

            // Re-imports the public key because an earlier call may have left the response key in
            // rsa.
            rsa.ImportParameters(publicKey);

            try
            {
                string fingerprint = string.Empty;
                string hostId = string.Empty;
                try
                {
                    HostFingerprint hostFingerprint = new HostFingerprint();

                    fingerprint = hostFingerprint.abo();
                    hostId = hostFingerprint.abm;
                }
                catch
                {
                    // If the fingerprint step throws, a fallback value is wrapped around hostId,
                    // which may still be empty.
                    fingerprint = ResourceStrings.ResolveString(-1686447061) + hostId + ResourceStrings.ResolveString(-1686447077);
                }
                // If encryption throws, the header keeps its default value and the request is
                // still sent.
                requestHeader = EncryptPayload(payload + fingerprint);
            }
            catch (Exception ex)
            {
                Log(ResourceStrings.ResolveString(-1686447001) + ex.Message);
            }

            request.Headers.Add(ResourceStrings.ResolveString(-1686446981), requestHeader);

            // Non-success HTTP statuses throw a WebException here and end in the outer catch,
            // returning the default result.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            try
            {
                responseHeader = response.GetResponseHeader(ResourceStrings.ResolveString(-1686446981));
            }
            finally
            {
                response.Close();
            }

            if (responseHeader != null)
            {
                string keyXml = string.Empty;
                foreach (byte value in encodedResponseKey)
                {
                    // Unmasks the key XML by XORing each byte with 80.
                    keyXml += (char)(value ^ 80);
                }
                rsa.FromXmlString(keyXml);
                decrypted = DecryptResponse(responseHeader);
                result = decrypted;
            }
        }
        catch (Exception ex)
        {
            // A ThreadAbortException is not logged; the runtime re-raises it after the catch
            // anyway.
            if (!(ex is System.Threading.ThreadAbortException))
            {
                Log(ResourceStrings.ResolveString(-1686447028) + ex.Message);
            }
        }

        return result;
    }

    /// <summary>
    /// Expects Base64 of: an Int32 key length, an Int32 IV length, the RSA-OAEP-encrypted symmetric
    /// key, the encrypted IV, then Rijndael-CBC ciphertext. The first plaintext line is split on
    /// tabs, so "KEY\t30\t&lt;date&gt;" gives three fields.
    /// </summary>
    private List<string> DecryptLicenseFile(string content)
    {
        string keyXml = string.Empty;

        // The file key comes XOR-masked with 80, the same way as the response key.
        byte[] keyData = KeyMaterial.abg();
        List<string> fields = new List<string>();
        RSACryptoServiceProvider fileRsa = new RSACryptoServiceProvider(cspParameters);

        fileRsa.PersistKeyInCsp = true;
        foreach (byte value in keyData)
        {
            keyXml += (char)(value ^ 80);
        }
        fileRsa.FromXmlString(keyXml);

        RijndaelManaged rijndael = new RijndaelManaged();
        rijndael.KeySize = 256;
        // A 256-bit block size is Rijndael, not AES, so the IV must decrypt to 32 bytes.
        rijndael.BlockSize = 256;
        rijndael.Mode = CipherMode.CBC;

        byte[] dec = Convert.FromBase64String(content);
        MemoryStream mem = new MemoryStream();
        mem.Write(dec, 0, dec.Length);
        mem.Position = 0;

        int len1 = 0, len2 = 0;
        byte[] barr1 = new byte[4];
        // BitConverter reads the lengths in the machine's byte order; if fewer than 4 bytes can be
        // read, a length stays 0.
        int read = mem.Read(barr1, 0, 4);
        if (read == 4)
            len1 = BitConverter.ToInt32(barr1, 0);

        read = mem.Read(barr1, 0, 4);
        if (read == 4)
            len2 = BitConverter.ToInt32(barr1, 0);

        byte[] rkeyarr = new byte[len1];
        byte[] rivarr = new byte[len2];

        read = mem.Read(rkeyarr, 0, len1);
        read = mem.Read(rivarr, 0, len2);

        byte[] rkey = fileRsa.Decrypt(rkeyarr, true);
        byte[] riv = fileRsa.Decrypt(rivarr, true);

        rijndael.Key = rkey;
        rijndael.IV = riv;

        MemoryStream ms = new MemoryStream();
        // Copies every byte after the headers into a separate stream for the decryptor.
        while (mem.Position != mem.Length)
        {
            int read2 = mem.ReadByte();
            if (read2 == -1)
                break;
            ms.WriteByte(Convert.ToByte(read2));
        }
        ms.Flush();
        ms.Position = 0;

        CryptoStream cs = new CryptoStream(ms, rijndael.CreateDecryptor(), CryptoStreamMode.Read);
        StreamReader sr = new StreamReader(cs);

        string decryptString = string.Empty;
        try
        {
            // Only the first line is used; a decryption or padding error is caught and replaced
            // with a fallback string.
            decryptString = sr.ReadLine();
        }
        catch
        {
            decryptString = ResourceStrings.ResolveString(-1686446943);
        }
        cs.Close();
        ms.Close();
        mem.Close();
        foreach (string field in decryptString.Split('\t'))
        {
            fields.Add(field);
        }
        return fields;

    }

    /// <summary>
    /// Encrypts the payload and message into a header and posts them to serverUrl, which
    /// ValidateLicense sets. The reply header is read and discarded. Errors while creating the
    /// request or setting up the proxy are not caught here, but failures of the response are logged
    /// and swallowed.
    /// </summary>
    public void ReportToServer(string payload, string message)
    {
        string requestHeader = ResourceStrings.ResolveString(-1686446709);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serverUrl);
        Log(ResourceStrings.ResolveString(-1686446976) + serverUrl);

        IWebProxy proxy = request.Proxy;
        if (proxy != null)
        {
            proxy.Credentials = CredentialCache.DefaultCredentials;
            Log(ResourceStrings.ResolveString(-1686446949));
        }
        else
        {
            request.Credentials = CredentialCache.DefaultCredentials;
            Log(ResourceStrings.ResolveString(-1686446853));
        }
        request.Timeout = 5000;

        // Re-imports the public key in case DownloadContent left the response key in rsa.
        rsa.ImportParameters(publicKey);

        try
        {
            // Payload and message are joined by a separator string before encryption.
            requestHeader = EncryptPayload(payload + ResourceStrings.ResolveString(-1686446881) + message);
        }
        catch (Exception ex)
        {
            Log(ResourceStrings.ResolveString(-1686446290) + ex.Message);
        }

        request.Headers.Add(ResourceStrings.ResolveString(-1686446327), requestHeader);

        try
        {
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            try
            {
                response.GetResponseHeader(ResourceStrings.ResolveString(-1686446327));
            }
            finally
            {
                response.Close();
            }
        }
        catch (Exception ex)
        {
            Log(ResourceStrings.ResolveString(-1686446239) + ex.Message);
        }
    }
}
