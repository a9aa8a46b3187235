/*
 * Symmetric encryption of byte arrays and the serializable containers for requests and their
 * run-time parameters. cRijndaelManaged derives its key and IV from a key and a text salt once, in
 * the constructor, then reuses the same transforms in every Encrypt and Decrypt call. cReq holds a
 * request's stored settings, and its non-serialized ProcParams field holds a cReqParams with the
 * run date and result slots.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace sybeTec_Classes
{
    /// <summary>Класс шифрования</summary>
    public class cRijndaelManaged
    {
        /// <summary>
        /// Both transforms are built only in the constructor and are shared by all later calls.
        /// </summary>
        private System.Security.Cryptography.ICryptoTransform encryptor, decryptor;

        public cRijndaelManaged(byte[] pKey, string pSalt)
        {
            if (pSalt == null)
            {
                throw new ArgumentNullException("salt");
            }

            // The salt is taken as ASCII bytes, and Rfc2898DeriveBytes throws if it is shorter
            // than 8 bytes.
            byte[] salt = Encoding.ASCII.GetBytes(pSalt);

            // A single iteration is used, so the same key and salt always give the same key and
            // IV.
            Rfc2898DeriveBytes keyGen = new Rfc2898DeriveBytes(pKey, salt, 1);

            System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged();

            // The key is read first and the IV next from one derived byte stream, so with the
            // default 256-bit key and 128-bit block it takes bytes 0–31 and then 32–47. Swapping
            // the two lines changes both values, and data encrypted before could no longer be
            // decrypted.
            rijndaelManaged.Key = keyGen.GetBytes(rijndaelManaged.KeySize / 8);
            rijndaelManaged.IV = keyGen.GetBytes(rijndaelManaged.BlockSize / 8);

            encryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);
            decryptor = rijndaelManaged.CreateDecryptor(rijndaelManaged.Key, rijndaelManaged.IV);
        }

        public byte[] Encrypt(byte[] pData)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Disposing the CryptoStream writes the final padded block, so ToArray must run after
            // the using block ends.
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                cryptoStream.Write(pData, 0, pData.Length);
            }

            return memoryStream.ToArray();
        }

        public byte[] Decrypt(byte[] cipher)
        {
            byte[] plainText = new byte[0];

            using (MemoryStream memoryStream = new MemoryStream(cipher))
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    // The buffer is sized to the ciphertext, which is never shorter than the
                    // plaintext because padding only adds bytes.
                    plainText = new byte[memoryStream.Length];
                    cryptoStream.Read(plainText, 0, (int)memoryStream.Length);
                    return plainText;
                }
            }
        }
    }

    /// <summary>Базовый класс для обработок</summary>
    [Serializable]
    public class cReq
    {
        /// <summary>
        /// The connection object is not serialized, and only InfoBaseUID is stored with the
        /// request.
        /// </summary>
        [NonSerialized]
        public cInfoBase InfoBase;
        /// <summary>UID объекта</summary>
        public Guid UID { set; get; }
        /// <summary>Наименование объекта</summary>
        public string Name { set; get; }
        /// <summary>Комментарий к объекту</summary>
        public string Descr { set; get; }
        /// <summary>Права для просмотра/выполнения отчета(через |) ()</summary>
        public string Roles { set; get; }
        /// <summary>UID подключения к которому привязана обработка</summary>
        public Guid InfoBaseUID { set; get; }
        /// <summary>Сформированный запрос</summary>
        public string QueryText { set; get; }
        /// <summary>Шаблон вывода результата запроса</summary>
        public string ResultTemplate { set; get; }
        /// <summary>Шаблон вывода когда нет данных в результате</summary>
        public string EmptyResultTemplate { set; get; }
        /// <summary>Номер поля по которому проверять наличие данных</summary>
        public eReqFieldNum EmtyResultMarker { set; get; }

        [NonSerialized]
        public cReqParams ProcParams;

        public cReq()
        {
            UID = Guid.NewGuid();
            // ProcParams is not serialized and is set here to the current date and ten result
            // slots, one for each Field0–Field9 value of eReqFieldNum.
            ProcParams = new cReqParams() { ProcDate = DateTime.Now, ResultArgs = new object[10] };
        }
    }

    [Serializable]
    public class cReqParams
    {
        #region Свойства

        /// <summary>Дата формирования</summary>
        public DateTime ProcDate { set; get; }

        public object[] ResultArgs { set; get; }
        #endregion
    }
}
