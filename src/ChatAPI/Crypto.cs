/*
 * Provides a 32-bit hash and a paired encrypt and decrypt that use a 36-byte key. Encrypt writes a
 * 4-byte check followed by the body: each input byte XORed with its position and with the first 32
 * key bytes, repeated across the body. The check is the body's hash XORed with key bytes 32 to 35.
 * Decrypt verifies that check before undoing the same XORs.
 */
namespace ChatAPI {
    internal static class Crypto {

        public static int hash(byte[] value) {
            return hash(value, 0, value.Length);
        }

        /// <summary>
        /// For each byte, h shifts left three bits and ORs in h&gt;&gt;29 XORed with the byte, so
        /// the result depends on byte order.
        /// </summary>
        public static int hash(byte[] value, int index, int length) {
            int h = 0;
            while (length-- > 0) {
                h = (h << 3) | ((h >> 29) ^ value[index++]);
            }
            return h;
        }

        /// <summary>
        /// Custom implementation of welsalor's encryption scheme.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="inData"></param>
        /// <param name="inIndex"></param>
        /// <param name="length"></param>
        /// <param name="outData"></param>
        /// <param name="outIndex"></param>
        /// <returns></returns>
        public static unsafe bool Encrypt(byte[] key, byte[] inData, int inIndex, int length, byte[] outData, int outIndex) {

            // validasi

            if (key == null || key.Length != 36 || length == 0
                || inData == null || (inIndex | length) < 0 || inIndex + length > inData.Length
                || outData == null || (outIndex | length) < 0 || outIndex + length + 4 > outData.Length) {
                // The key must be exactly 36 bytes and the input non-empty. (a | b) < 0 catches
                // either value being negative, and the output needs length + 4 bytes from
                // outIndex.
                return false;
            }

            // Cleared because the loops below XOR into the body instead of assigning to it.
            System.Array.Clear(outData, outIndex + 4, length);

            int i;
            // Makes at least 32 passes so every key byte is used: with length 5, body byte 0
            // collects key[0], key[5], up to key[30].
            int l = length < 32 ? 32 : length;
            for (i = 0; i < l; i++) {
                outData[i % length + outIndex + 4] ^= key[i & 31];
            }

            for (i = 0; i < length; i++) {
                outData[outIndex + i + 4] ^= (byte)(i ^ inData[inIndex + i]);
            }

            int firstCheck = hash(outData, outIndex + 4, length);
            // Key bytes 32 to 35 are read as an int, and the check is stored in machine byte
            // order.
            fixed (byte* keyPtr = &key[32]) {
                firstCheck ^= *((int*)keyPtr);
            }
            fixed (byte* writePointer = &outData[outIndex]) {
                *(int*)writePointer = firstCheck;
            }
            return true;
        }

        /// <summary>
        /// Custom implementation of welsalor's decryption scheme.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="inData"></param>
        /// <param name="inIndex"></param>
        /// <param name="length"></param>
        /// <param name="outData"></param>
        /// <param name="outIndex"></param>
        /// <returns></returns>
        public static unsafe bool Decrypt(byte[] key, byte[] inData, int inIndex, int length, byte[] outData, int outIndex) {

            // validasi

            if (key == null || key.Length != 36 || length <= 4
                || inData == null || (inIndex | length) < 0 || inIndex + length > inData.Length
                || outData == null || (outIndex | length) < 0 || outIndex + length - 4 > outData.Length) {
                return false;
            }

            length -= 4;

            // The check is recomputed over the body, and a mismatch returns false before outData
            // is touched.
            int firstCheck = hash(inData, inIndex + 4, length);
            fixed (byte* keyPtr = &key[32]) {
                firstCheck ^= *((int*)keyPtr);
            }
            fixed (byte* readPtr = &inData[inIndex]) {
                if (firstCheck != *((int*)readPtr)) {
                    return false;
                }
            }

            int i;
            System.Array.Clear(outData, outIndex, length);

            // Rebuilds the same key pattern, so XORing the body and positions onto it cancels the
            // encryption steps.
            int l = length < 32 ? 32 : length;
            for (i = 0; i < l; i++) {
                outData[outIndex + i % length] ^= key[i & 31];
            }

            for (i = 0; i < length; i++) {
                outData[outIndex + i] ^= (byte)(i ^ inData[inIndex + i + 4]);
            }

            return true;
        }
    }
}
