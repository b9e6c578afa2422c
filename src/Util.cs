using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utility
{
    public class Util
    {
        /// <summary>
        /// 分类名称, indexed by EProductType's number.
        /// </summary>
        private static readonly string[] sProductNames = { "", "首页", "推荐", "特效", "舞蹈", "奇幻", "萌物", "奇境" };

        /// <summary>
        /// The share code of the product, from CodeMgr.
        /// </summary>
        public static string GetCode(int id)
        {
            return CodeMgr.Instance.GetCode(id);
        }

        /// <summary>
        /// MD5 of the file's bytes as lower-case hex.
        /// </summary>
        public static string md5file(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(file))
            {
                return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLower();
            }
        }

        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// None and numbers outside the enum give an empty string.
        /// </summary>
        public static string GetProducEnumName(EProductType type)
        {
            int index = (int)type;
            if (index < 0 || index >= sProductNames.Length)
            {
                return string.Empty;
            }
            return sProductNames[index];
        }
    }
}
