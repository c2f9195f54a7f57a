/*
 * Keeps no state: the constructor drops its mode, and Decrypt never reads cipher or key before
 * throwing.
 */
using System;

namespace WpfWord.SM2
{
    /// <summary>
    /// 客户端SM2解密的占位（用于LoginInfo中加密的阿里云设置）：不解密，Decrypt 总是抛出 NotSupportedException
    /// </summary>
    public class Sm2Crypto
    {
        public enum Mode { C1C2C3 }

        public Sm2Crypto(Mode mode)
        {
        }

        public string Decrypt(string cipher, string key)
        {
            throw new NotSupportedException("SM2加密的设置不解密");
        }
    }
}
