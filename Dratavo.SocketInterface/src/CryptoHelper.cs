/*
 * Provides the session cryptography: a cached or file-backed RSA key pair, RSA transport of a
 * freshly generated symmetric key, and symmetric message encryption that chains messages. A client
 * calls CreateSecret with the peer's public key from ExportPublicKey and sends the result, and the
 * peer applies it with SetSecret using its own RSA provider. Only the symmetric key crosses over,
 * because each encrypted message carries its own IV in its first block. Encrypt and Decrypt lock
 * on the algorithm instance, because both read and rewrite its IV.
 */
using Dratavo.Logging;
using System;
using System.IO;
using System.Security.Cryptography;

namespace Dratavo.SocketInterface
{
  public static class CryptoHelper
  {
    /// <summary>
    /// Private key XML shared by every provider this class returns, so all callers in the process
    /// use one key pair once it is set.
    /// </summary>
    private static string keyXml;

    /// <summary>
    /// Tries the cached XML first, then the file, and otherwise keeps the newly generated key and
    /// writes it to the path, replacing any unreadable file there.
    /// </summary>
    public static RSACryptoServiceProvider NewRsaProvider(string privateKeyPath = null)
    {
      var provider = new RSACryptoServiceProvider();
      
      if(keyXml != null)
      {
        try
        {
          provider.FromXmlString(keyXml);
          return provider;
        }
        catch (Exception ex)
        {
          Logger.Error(ex);
          // Clears the cache so that this call falls through to the file or to a new key.
          keyXml = null;
        }
      }

      if(privateKeyPath != null && File.Exists(privateKeyPath))
      {
        try
        {
          var xml = File.ReadAllText(privateKeyPath);

          provider.FromXmlString(xml);
          keyXml = xml;

          return provider;
        }
        catch (Exception ex)
        {
          Logger.Error(ex);
        }
      }

      keyXml = provider.ToXmlString(true);

      if (privateKeyPath != null)
      {
        try
        {
          File.WriteAllText(privateKeyPath, keyXml);
        }
        catch (Exception ex)
        {
          Logger.Error(ex);
        }
      }

      return provider;
    }

    public static byte[] CreateSecret(SymmetricAlgorithm algo, byte[] publicKey)
    {
      // Replaces the algorithm's current key and IV, so any earlier secret on this instance is
      // lost.
      algo.GenerateKey();
      algo.GenerateIV();

      using (var rsa = new RSACryptoServiceProvider())
      {
        rsa.ImportPublicKey(publicKey);
        // Encrypts only the key, with PKCS#1 v1.5 padding because OAEP is off.
        return rsa.Encrypt(algo.Key, false);
      }
    }

    public static void SetSecret(SymmetricAlgorithm algo, RSACryptoServiceProvider rsa, byte[] data)
    {
      algo.Key = rsa.Decrypt(data, false);
    }

    public static byte[] Encrypt(this SymmetricAlgorithm algo, byte[] message)
    {
      lock (algo)
      {
        var iv = algo.IV; // make a copy of the current iv
        // Capacity rounds up to whole blocks with one block of IV and one spare; for a 20-byte
        // message and a 16-byte IV, (20 + 32) / 16 * 16 = 48.
        using (var src = new MemoryStream((message.Length + iv.Length * 2) / iv.Length * iv.Length))
        {
          // The IV is written as plain text ahead of the ciphertext, so the receiver can read it
          // back without a separate exchange.
          src.Write(iv, 0, iv.Length);

          using (var enc = algo.CreateEncryptor())
          {
            using (var dest = new CryptoStream(src, enc, CryptoStreamMode.Write))
            {
              dest.Write(message, 0, message.Length);
              dest.FlushFinalBlock();

              // GetBuffer returns the whole backing array, which can be longer than the data
              // written.
              var result = src.GetBuffer();

              if(result.Length != src.Length)
                Array.Resize(ref result, (int)src.Length);

              // store the last block as the IV for the next message, to chain messages.
              Array.Copy(result, result.Length - iv.Length, iv, 0, iv.Length);
              // The copy is written back through the setter, since changing the local array after
              // the encryptor exists has no effect on the algorithm.
              algo.IV = iv;

              return result;
            }
          }
        }
      }
    }

    public static byte[] Decrypt(this SymmetricAlgorithm algo, byte[] message)
    {
      lock (algo)
      {
        using (var src = new MemoryStream(message))
        {
          // The first block of the message is taken as the IV, which mirrors what Encrypt writes.
          var iv = new byte[algo.BlockSize / 8];
          src.Read(iv, 0, iv.Length);

          algo.IV = iv;

          using (var dec = algo.CreateDecryptor())
          {
            using (var dest = new CryptoStream(src, dec, CryptoStreamMode.Read))
              return ReadToEnd(dest, message.Length);
          }
        }
      }
    }

    /// <summary>
    /// Starts with the ciphertext length as a guess and doubles the array whenever it fills, then
    /// trims it to the bytes actually read.
    /// </summary>
    private static byte[] ReadToEnd(Stream s, int expectedSize)
    {
      var array = new byte[expectedSize];

      int pos = 0, bytesRead = 0;
      while ((bytesRead = s.Read(array, pos, array.Length - pos)) != 0)
        if ((pos += bytesRead) >= array.Length)
          Array.Resize(ref array, array.Length * 2);

      if (pos < array.Length)
        Array.Resize(ref array, pos);

      return array;
    }

    /// <summary>
    /// The first four bytes are the big-endian length 7 of the "ssh-rsa" name that follows.
    /// </summary>
    private static readonly byte[] PreludeBytes = 
    {
      0x00, 0x00, 0x00, 0x07, (byte)'s', (byte)'s', (byte)'h', (byte)'-', (byte)'r', (byte)'s', (byte)'a'
    };

    /// <summary>
    /// Returns the prelude, then the exponent and the modulus, each preceded by a four-byte
    /// big-endian length; for a 3-byte exponent and a 128-byte modulus the result is 11 + 4 + 3 + 4
    /// + 128 = 150 bytes.
    /// </summary>
    public static byte[] ExportPublicKey(this RSACryptoServiceProvider rsa)
    {
      var parameters = rsa.ExportParameters(false);

      var publicKey = new byte[PreludeBytes.Length + 4 + parameters.Exponent.Length + 4 + parameters.Modulus.Length];
      Array.Copy(PreludeBytes, publicKey, PreludeBytes.Length);
      int index = PreludeBytes.Length;

      WriteByteArray(parameters.Exponent, publicKey, ref index);
      WriteByteArray(parameters.Modulus, publicKey, ref index);

      return publicKey;
    }

    private static void WriteByteArray(byte[] data, byte[] buffer, ref int index)
    {
      WriteInt(data.Length, buffer, index);
      Array.Copy(data, 0, buffer, index + 4, data.Length);
      index += 4 + data.Length;
    }

    private static void WriteInt(int value, byte[] buffer, int index)
    {
      buffer[index] = (byte)((value >> 24) & 0xFF);
      buffer[index + 1] = (byte)((value >> 16) & 0xFF);
      buffer[index + 2] = (byte)((value >> 8) & 0xFF);
      buffer[index + 3] = (byte)(value & 0xFF);
    }

    /// <summary>
    /// Reads the layout that ExportPublicKey writes and rejects keys without the prelude or with
    /// truncated parts.
    /// </summary>
    private static void ImportPublicKey(this RSACryptoServiceProvider provider, byte[] publicKey)
    {
      if (!IsPrefixed(publicKey))
        throw new ArgumentException("Public key is not prefixed with ssh-rsa", "publicKey");

      int index = PreludeBytes.Length;
      var exponent = ReadByteArray(publicKey, ref index);
      var modulus = ReadByteArray(publicKey, ref index);

      if (exponent == null || modulus == null)
        throw new ArgumentException("Unable to recover key parts", "publicKey");

      provider.ImportParameters(new RSAParameters { Exponent = exponent, Modulus = modulus });
    }

    private static bool IsPrefixed(byte[] publicKey)
    {
      if (publicKey == null || publicKey.Length < PreludeBytes.Length)
        return false;

      for (int i = 0; i < PreludeBytes.Length; i++)
        if (publicKey[i] != PreludeBytes[i])
          return false;

      return true;
    }

    private static byte[] ReadByteArray(byte[] data, ref int index)
    {
      // Returns null when fewer than four bytes remain for the length.
      if (index + 4 > data.Length)
        return null;

      int length = ReadInt(data, index);
      index += 4;

      // A declared length with the high bit set reads as negative and is rejected here, as is one
      // that runs past the end of the buffer.
      if (length < 0 || index + length > data.Length)
        return null;

      var value = new byte[length];
      Array.Copy(data, index, value, 0, length);
      index += length;

      return value;
    }

    private static int ReadInt(byte[] data, int index)
    {
      // Assembles a big-endian value, the reverse of WriteInt.
      return data[index] << 24 | data[index + 1] << 16 | data[index + 2] << 8 | data[index + 3];
    }
  }
}
