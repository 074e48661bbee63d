using System;
using System.Security.Cryptography;
using System.Text;
using FIX.Common;

namespace FIX.Common
{
	/// <summary>
	/// Summary description for Cryption.
	/// </summary>
    public class Cryption
    {
        private string _UserOldPassword;
        private string _UserNewPassword;

        /// <summary>
        /// function to encrypt the password
        /// generates the sResultPassword (encrypted string)
        /// </summary> 
        /// <param name="OldPassword">old password entered by user</param>
        /// <param name="NewPassword">new password entered by user</param>
        /// <param name="Cryption_Key">key used for the encryption</param>
        /// <param name="sResultPassword">returns the password encrypted by the key</param>
        /// <param name="iPasswordLenght">returns the encrypted password length</param>
        public void Encryption1(string OldPassword,string NewPassword, string Cryption_Key, out string sResultPassword, out int iPasswordLenght)
        {
            string sTmpPassword = "";
            try 
            {
                _UserOldPassword = OldPassword;
                _UserNewPassword = NewPassword;

                string sStringToCryption;
                string sTempKey;

                if (_UserNewPassword.Trim().Length > 0)
                {
                    sTempKey = _UserNewPassword.PadRight(8, '|');
                    sTmpPassword = _UserNewPassword.Trim();

                }
                else
                {
                    sTempKey = _UserOldPassword.PadRight(8, '|');
                    sTmpPassword = _UserOldPassword.Trim() + "," + _UserNewPassword.Trim();
                }

                sStringToCryption = sTempKey + Cryption_Key;

                byte[] sCrypt_Key = Encoding.UTF8.GetBytes(sStringToCryption);
                byte[] sCrypt_Key_Vector = Encoding.UTF8.GetBytes(sTempKey);
                byte[] input = Encoding.UTF8.GetBytes(sTmpPassword);

                 TripleDESCryptoServiceProvider TripleDesAlgo = new TripleDESCryptoServiceProvider();
                TripleDesAlgo.Key = sCrypt_Key;
                TripleDesAlgo.IV = sCrypt_Key_Vector;

                ICryptoTransform transform = TripleDesAlgo.CreateEncryptor();

                byte[] result = transform.TransformFinalBlock(input, 0, input.Length);

                sResultPassword = BitConverter.ToString(result).Replace("-", "");
                iPasswordLenght = sResultPassword.Length;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error in generating password string" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// function to encrypt the password
        /// generates the sResultPassword (encrypted string)
        /// </summary> 
        /// <param name="OldPassword">old password entered by user</param>
        /// <param name="NewPassword">new password entered by user</param>
        /// <param name="Cryption_Key">key used for the encryption</param>
        /// <param name="sResultPassword">returns the password encrypted by the key</param>
        /// <param name="iPasswordLenght">returns the encrypted password length</param>

        public void Encryption(string OldPassword, string NewPassword, string Cryption_Key, out string sResultPassword, out int iPasswordLenght)
        {
            string sTmpPassword = "";
            try 
            {
                _UserOldPassword = OldPassword;
                _UserNewPassword = NewPassword;

                string sStringToCryption;
                string sTempKey;


                if (_UserNewPassword.Trim().Length == 0)
                {
                    sTempKey = _UserOldPassword.PadRight(8, '|');
                    sTmpPassword = _UserOldPassword; 

                }
                else
                {
                    sTempKey = _UserOldPassword.PadRight(8, '|');
                    sTmpPassword = _UserOldPassword  + "," + _UserNewPassword.Trim();
                }

                sStringToCryption = sTempKey + Cryption_Key;

                byte[] sCrypt_Key = Encoding.UTF8.GetBytes(sStringToCryption);
                byte[] sCrypt_Key_Vector = Encoding.UTF8.GetBytes(sTempKey);
                byte[] input = Encoding.UTF8.GetBytes(sTmpPassword);

                 TripleDESCryptoServiceProvider TripleDesAlgo = new TripleDESCryptoServiceProvider();
                TripleDesAlgo.Key = sCrypt_Key;
                TripleDesAlgo.IV = sCrypt_Key_Vector;

                ICryptoTransform transform = TripleDesAlgo.CreateEncryptor();

                byte[] result = transform.TransformFinalBlock(input, 0, input.Length);

                sResultPassword = BitConverter.ToString(result).Replace("-", "");
                iPasswordLenght = sResultPassword.Length;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error in generating password string" + e.Message);
                throw;
            }
        }
    }
}
