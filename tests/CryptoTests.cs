/*
 * Checks the project's big integer and RSA code against System.Numerics.BigInteger and the
 * platform's RSACryptoServiceProvider, and checks that a packet survives encoding. A single
 * 2048-bit key pair is generated on first use and shared by the RSAManager tests. Other tests make
 * platform keys and load them into RsaManaged as XML, so each side works on the same key.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Threading.Tasks;
using RSACrypt.Crypto;
using RSACrypt.Crypto.Formater;
using RSACrypt.Math;
using RSACrypt.Math.Prime;
using syraVik.DataStream;
using Xunit;

namespace syraVikCOMClient.Tests
{
    /// <summary>
    /// The rules the key exchange rests on: the big integer, the project's RSA against the
    /// platform's, and the packets' AES and gzip.
    /// </summary>
    public class CryptoTests
    {
        /// <summary>
        /// Lazy runs the slow 2048-bit generation once, on the first read of Keys.Value. The false
        /// and true arguments export the public and the private XML.
        /// </summary>
        private static readonly Lazy<RSAManager.RSAKeys> Keys = new Lazy<RSAManager.RSAKeys>(() =>
        {
            var rsa = new RsaManaged(2048);
            rsa.GenerateKey();
            return new RSAManager.RSAKeys(rsa.ToXmlString(false), rsa.ToXmlString(true));
        });

        /// <summary>
        /// Goes through the decimal string, so every comparison also relies on ToString printing
        /// base-10 digits.
        /// </summary>
        private static BigInteger Big(IntBig value)
        {
            return BigInteger.Parse(value.ToString());
        }

        [Fact]
        public void IntBigArithmeticMatchesBigInteger()
        {
            // The fixed seed makes the 50 cases the same on every run.
            var random = new Random(7);
            for (int i = 0; i < 50; i++)
            {
                var a = new byte[random.Next(1, 40)];
                var b = new byte[random.Next(1, 20)];
                random.NextBytes(a);
                random.NextBytes(b);
                // Setting a bit in b's first byte keeps y nonzero, so the division and modulo
                // below are defined.
                b[0] |= 1;
                IntBig x = IntBig.Parse(a), y = IntBig.Parse(b);
                BigInteger bx = Big(x), by = Big(y);

                Assert.Equal(bx + by, Big(x + y));
                // Since b is usually shorter than a, y - x is often negative, which covers
                // negative results.
                Assert.Equal(by - bx, Big(y - x));
                Assert.Equal(bx * by, Big(x * y));
                Assert.Equal(bx / by, Big(x / y));
                Assert.Equal(bx % by, Big(x % y));
                Assert.Equal(bx >> 3, Big(x >> 3));
                Assert.Equal(bx < by, x < y);
                Assert.Equal(bx >= by, x >= y);
                // GetBytes gives big-endian bytes without leading zeros, for example {0,0,5} gives
                // {5}. An all-zero a gives a single zero byte, which DefaultIfEmpty supplies.
                Assert.Equal(a.SkipWhile(v => v == 0).DefaultIfEmpty().ToArray(), x.GetBytes());
                // DataLength counts 32-bit words, so 5 bytes give (5 + 3) / 4 = 2.
                Assert.Equal((x.GetBytes().Length + 3) / 4, x.DataLength);
            }
        }

        [Fact]
        public void IntBigDivisionTruncatesAndComparesWithInt()
        {
            IntBig minusSeven = (IntBig)0 - 7;
            // Division truncates toward zero as C# does: -7 / 2 is -3, and -7 % 2 is -1 with the
            // dividend's sign, not -4 and 1.
            Assert.True(minusSeven / 2 == -3);
            Assert.True(minusSeven % 2 == -1);
            Assert.True(minusSeven < 0);
            Assert.True((IntBig)5 != 4);
            IntBig none = null;
            // A null IntBig compares equal to null through the == operator.
            Assert.True(none == null);
            // 256 is 0x0100, so the big-endian bytes are 1 then 0.
            Assert.Equal(new byte[] { 1, 0 }, ((IntBig)256).GetBytes());
        }

        [Fact]
        public void GeneratedKeyRoundTripsThroughRSAManager()
        {
            var data = Enumerable.Range(0, 500).Select(i => (byte)i).ToArray();

            var cipher = RSAManager.RsaEncryption(Keys.Value.PublicKey, data);

            // A 2048-bit key yields 256-byte blocks, and the 500 bytes come out as three of them,
            // so RsaEncryption splits its input into chunks.
            Assert.Equal(3 * 256, cipher.Length);
            Assert.Equal(data, RSAManager.RsaDecryption(Keys.Value.PrivateKey, cipher));
        }

        [Fact]
        public void PrivateKeyDecryptsWhatThePlatformEncrypted()
        {
            var aesKey = AESManager.GenerateKey();
            byte[] cipher;
            using (var platform = new RSACryptoServiceProvider())
            {
                platform.FromXmlString(Keys.Value.PublicKey);
                // false selects PKCS#1 v1.5 padding rather than OAEP, which the project's
                // decryption must undo.
                cipher = platform.Encrypt(aesKey, false);
            }

            Assert.Equal(aesKey, RSAManager.RsaDecryption(Keys.Value.PrivateKey, cipher));
        }

        [Fact]
        public void PlatformPrivateKeyDecryptsWhatRSAManagerEncrypted()
        {
            using (var platform = new RSACryptoServiceProvider(2048))
            {
                var data = new byte[] { 1, 2, 3, 4, 5 };
                // Five bytes fit in one block, so the platform can decrypt the output directly.
                var cipher = RSAManager.RsaEncryption(platform.ToXmlString(false), data);

                Assert.Equal(data, platform.Decrypt(cipher, false));
            }
        }

        [Fact]
        public void SignaturesNameTheirHashAndAreCheckedAgainstIt()
        {
            var data = new byte[] { 1, 2, 3 };
            var sha1 = new SHA1Managed().ComputeHash(data);
            using (var platform = new RSACryptoServiceProvider(1024))
            {
                var rsa = new RsaManaged();
                rsa.FromXmlString(platform.ToXmlString(true));

                // Each side verifies the other's SHA-256 signature, which needs the same
                // DigestInfo encoding and padding on both.
                Assert.True(platform.VerifyData(data, new SHA256Managed(), rsa.SignData(data, 0, data.Length, new SHA256Managed())));
                Assert.True(rsa.VerifyData(data, new SHA256Managed(), platform.SignData(data, new SHA256Managed())));
                // Signing with a zero-filled array in place of the SHA1 DigestInfo prefix yields a
                // signature that does not name SHA1, and VerifyHash must throw rather than accept
                // it.
                Assert.Throws<CryptoException>(() => rsa.VerifyHash(sha1, rsa.SignHash(sha1, new byte[DigestInfo.SHA1.Length])));
            }
        }

        [Fact]
        public void OaepInteroperatesAndRejectsAForeignLabelOrPadding()
        {
            var data = new byte[] { 1, 2, 3 };
            using (var platform = new RSACryptoServiceProvider(1024))
            {
                var rsa = new RsaManaged();
                rsa.FromXmlString(platform.ToXmlString(true));

                // true selects OAEP, and each side decrypts the other's output.
                Assert.Equal(data, platform.Decrypt(rsa.Encrypt(data, true), true));
                Assert.Equal(data, rsa.Decrypt(platform.Encrypt(data, true), true));
            }
            var formater = new RSAESOAEPFormater();
            Assert.Equal(data, formater.Decode(formater.Encode(data, 1024), 1024));
            // Five zero bytes come back intact, so leading zeros of the message are not mistaken
            // for padding.
            Assert.Equal(new byte[5], formater.Decode(formater.Encode(new byte[5], 1024), 1024));
            var labelled = new RSAESOAEPFormater { Salt = new byte[] { 7 } }.Encode(data, 1024);
            var padded = new RSAESOAEPFormater { Padding = Enumerable.Repeat((byte)0xFF, 83).ToArray() }.Encode(data, 1024);
            // Blocks made with another label (Salt) or with nonzero padding bytes must fail to
            // decode.
            Assert.Throws<FormaterException>(() => formater.Decode(labelled, 1024));
            Assert.Throws<FormaterException>(() => formater.Decode(padded, 1024));
        }

        [Fact]
        public async Task PrimesBelowTheTrialDivisionBoundAreFound()
        {
            // The search runs on a task, so a hang fails the test after 10 seconds instead of
            // blocking it. The range 256 to 511 checked below is that of a 9-bit number.
            var search = Task.Run(() => new PrimeNumberGenerator().GetPrime(9, 5));

            Assert.Same(search, await Task.WhenAny(search, Task.Delay(10000)));
            var prime = int.Parse((await search).ToString());
            Assert.InRange(prime, 256, 511);
            // For a number this small, trial division by every value from 2 to prime - 1 proves it
            // prime.
            Assert.DoesNotContain(Enumerable.Range(2, prime - 2), x => prime % x == 0);
        }

        [Fact]
        public void CompressedAesPacketIsReadBack()
        {
            var key = AESManager.GenerateKey();
            var sent = new DS_ExchangesResult
            {
                Result = new[] { "NSE", "MCX" }.Select(x => new DS_StringType { Value = x }).ToList()
            };

            var bytes = sent.GetBytes(key);
            // GetBytes puts a 4-byte length before the frame, and the frame alone is what the
            // reading constructor takes.
            var frame = bytes.Skip(4).ToArray();
            var read = new DS_ExchangesResult(frame, key);

            // The length prefix counts the frame but not itself.
            Assert.Equal(BitConverter.ToInt32(bytes, 0), frame.Length);
            Assert.Equal(Factory.MsgID.ExchangesResult, Factory.GetPaketID(frame));
            Assert.Equal(new[] { "NSE", "MCX" }, read.Result.Select(x => x.Value));
        }
    }
}
