using System;

namespace WpfWord.SM2
{
    /// <summary>
    /// 代替客户端的SM2解密（LoginInfo中加密的阿里云设置）：按项目所有者的规定不解密任何内容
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
