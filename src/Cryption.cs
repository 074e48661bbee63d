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
        /// function to Cryption1 the password
        /// generates the sResultPassword (cryption string)
        /// </summary> 
        /// <param name="OldPassword">old password entered by user</param>
        /// <param name="NewPassword">new password entered by user</param>
        /// <param name="Cryption_Key">key used for the cryption</param>
        /// <param name="sResultPassword">returns the password cryptionted by the key</param>
        /// <param name="iPasswordLenght">returns the cryptioned password lenght</param>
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

                 TripleDESCryptoServiceProvider TripeDesAlgo = new TripleDESCryptoServiceProvider();
                TripeDesAlgo.Key = sCrypt_Key;
                TripeDesAlgo.IV = sCrypt_Key_Vector;

                ICryptoTransform ITransform = TripeDesAlgo.CreateEncryptor();

                byte[] result = ITransform.TransformFinalBlock(input, 0, input.Length);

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
        /// function to Cryption the password
        /// generates the sResultPassword (cryption string)
        /// </summary> 
        /// <param name="OldPassword">old password entered by user</param>
        /// <param name="NewPassword">new password entered by user</param>
        /// <param name="Cryption_Key">key used for the cryption</param>
        /// <param name="sResultPassword">returns the password cryptionted by the key</param>
        /// <param name="iPasswordLenght">returns the cryptioned password lenght</param>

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

                 TripleDESCryptoServiceProvider TripeDesAlgo = new TripleDESCryptoServiceProvider();
                TripeDesAlgo.Key = sCrypt_Key;
                TripeDesAlgo.IV = sCrypt_Key_Vector;

                ICryptoTransform ITransform = TripeDesAlgo.CreateEncryptor();

                byte[] result = ITransform.TransformFinalBlock(input, 0, input.Length);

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
