/*
 * Static helpers for the flash module: paths under the application directory, string cleanup and
 * random text, form-style URL encoding, HTTP and XML fetches, file MD5, Explorer launching,
 * renaming, process killing and readable sizes. Many of them catch every exception and return an
 * empty string, an empty document or nothing. Callers therefore see a failure as an empty result,
 * not as an error. The only shared state is isExecuteWork, which the IsExecuteWork setter also
 * copies into FlashContext.SingleInstance.IsExecuteOtaWork.
 */
using evritra.mivenor.service.common.log;
using evritra.mivenor.service.evrirex.flash.common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace evritra.mivenor.service.evrirex.vibeflash.common
{
    public class StaticHelper
    {
        /// <summary>
        /// Backing field, read and written only through IsExecuteWork.
        /// </summary>
        private static bool isExecuteWork;

        /// <summary>
        /// 获取指定文件所在的全路径
        /// </summary>
        /// <param name="path">文件名</param>
        /// <returns></returns>
        public static string GetPath(string path)
        {
            string fullPath = string.Empty;
            try
            {
                // Path.Combine returns path itself when path is rooted, so "C:\\x.bin" comes back
                // unchanged. A null path throws here and yields an empty string.
                fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            }
            catch (Exception ex) { }
            return fullPath;
        }

        /// <summary>
        /// 去除制定的字符
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string ConvertSpecialStr(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return "";
            }
            // Only spaces and tabs are removed; newlines and other whitespace remain. For example
            // "a b\tc" becomes "abc".
            str = str.Replace(" ", "").Replace("\t", "");

            return str;
        }
        /// <summary>
        /// 生成随机数
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string GetRandomStr(int count)
        {
            int iGetChar;
            string sRandomStr = string.Empty;
            Random vRandom = new Random();

            for (int i = 0; i < count; i++)
            {
                // Next() is never negative, so the remainder is 0 to 25. Adding 65 maps that range
                // to 'A' through 'Z', so the result holds only uppercase letters. A count of 0 or
                // less gives an empty string.
                iGetChar = (vRandom.Next() % 26);
                iGetChar = iGetChar + 65;
                sRandomStr += ((char)iGetChar).ToString();
            }
            return sRandomStr;

        }
        /// <summary>
        /// Url encode
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string url_encode(string str)
        {
            char[] ch1 = new char[4096];
            string strtemp;
            int i = 0;
            int j = 0;
            ch1 = str.ToArray();
            i = ch1.Length;
            str = "";
            for (j = 0; j < i; j++)
            {
                // Letters, digits and the characters . - _ * pass through unchanged, and a space
                // becomes '+'. For example, "a b!" becomes "a+b%21". A null str throws at ToArray
                // above.
                if (ch1[j] >= 97 && ch1[j] <= 122 ||
                (ch1[j] >= 65 && ch1[j] <= 90 ||
                (ch1[j] >= 48 && ch1[j] <= 57 ||
                (ch1[j] == 46 || ch1[j] == 45 || ch1[j] == 95 || ch1[j] == 42))))
                {
                    str += ch1[j];
                }
                else
                {
                    if (ch1[j] == 32)
                    {
                        str += "+";
                    }
                    else
                    {
                        // Encodes the character's UTF-8 bytes as uppercase hex pairs: a newline (10)
                        // becomes "%0A" and 'é' (233) becomes "%C3%A9".
                        strtemp = "%" + BitConverter.ToString(System.Text.Encoding.UTF8.GetBytes(ch1[j].ToString())).Replace("-", "%");
                        str += strtemp;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Get page
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string http_get_page(string url)
        {
            // Any failure returns an empty string. This includes a WebException, which GetResponse
            // throws for an error status. The body is always decoded as UTF-8, whatever charset
            // the response declares.
            string retpage = string.Empty;
            HttpWebRequest webRequest = null;
            WebResponse webResponse = null;
            Stream webStream = null;
            StreamReader currentStream = null;

            try
            {
                webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                webResponse = webRequest.GetResponse();
                webStream = webResponse.GetResponseStream();
                if (webStream != null)
                {
                    currentStream = new StreamReader(webStream, Encoding.UTF8);
                    retpage = currentStream.ReadToEnd();
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                if (currentStream != null)
                {
                    currentStream.Close();
                }
                if (webStream != null)
                {
                    webStream.Close();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
            }
            return retpage;
        }

        /// <summary>
        /// 使用Url构建XmlDocument对象
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static XmlDocument get_xmldocument(string url)
        {
            XmlDocument myfile = new XmlDocument();
            // With no resolver, Load does not fetch DTDs or external entities that the remote XML
            // refers to.
            myfile.XmlResolver = null;
            WebRequest webRequest = null;
            WebResponse webResponse = null;
            Stream webStream = null;

            try
            {
                webRequest = WebRequest.Create(url);
                webResponse = webRequest.GetResponse();
                webStream = webResponse.GetResponseStream();
                myfile.Load(webStream);
            }
            catch (Exception ex)
            {
                // The error is logged, not rethrown. When the request itself fails, the caller
                // gets an XmlDocument with no root element.
                LogHelper.LogInstance.Error(string.Format("evritra.mivenor.service.evrirex.vibeflash.common.StaticHelper.get_xmldocument exception: url {0}", url), ex);
            }
            finally
            {
                
                if (webStream != null)
                {
                    webStream.Close();
                }
                if (webResponse != null)
                {
                    webResponse.Close();
                }
                if (webRequest != null)
                {
                    webRequest.Abort();
                }
            }
            return myfile;
        }

        /// <summary>
        /// 计算文件的MD5值
        /// </summary>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public static string GetMd5Hash(string pathName)
        {
            string strResult = "";
            FileStream file = null;
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            try
            {

                // Double quotes are stripped, so a quoted path such as "\"C:\\a.bin\"" opens the
                // same file. FileShare.ReadWrite lets the hash be taken while another process has
                // the file open for writing.
                file = new FileStream(pathName.Replace("\"", ""), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                byte[] retVal = md5.ComputeHash(file);

                file.Close();
                file.Dispose();

                // Yields 32 uppercase hex digits without separators. Any failure, such as a
                // missing file, leaves an empty string.
                strResult = BitConverter.ToString(retVal).Replace("-", "");
            }
            catch (Exception ex)
            {

            }
            finally
            {
                file?.Close();
            }
            return strResult;

        }

        public static void OpenFileExplorer(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    var args = $"/e,/select,\"{filePath}\"";//如果要打开的是一个文件，那么资源管理器会指定这个文件
                    System.Diagnostics.Process.Start("Explorer", args);
                }
                else
                {
                    // For a path that is not an existing file, the parent directory opens instead,
                    // even when the file itself is missing. For example, a missing
                    // "C:\\out\\log.txt" opens "C:\\out".
                    var folderPath = Path.GetDirectoryName(filePath);
                    var args = $"/e,\"{folderPath}\"";
                    System.Diagnostics.Process.Start("Explorer", args);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public static void Rename(string sourceName, string targetName)
        {
            try
            {
                // A missing source does nothing. MoveTo also moves across directories. It does not
                // overwrite an existing target; the exception that raises is swallowed and the
                // source stays in place.
                if (File.Exists(sourceName))
                {
                    FileInfo fileinfo = new FileInfo(sourceName);
                    fileinfo.MoveTo(targetName);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 名称解析
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string FileNameAnalysis(string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                // Both backslash and slash count as separators, so "C:\\dir/sub\\f.zip" gives
                // "f.zip". A trailing separator gives an empty string, as in "a/b/" giving "".
                string[] s = Regex.Split(data, @"\\|/");
                return s[s.Length - 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// The getter reads only the local field. If FlashContext's flag is changed elsewhere, the
        /// two values can differ until the next set.
        /// </summary>
        public static bool IsExecuteWork { get {
                return isExecuteWork;
            } set {
                isExecuteWork = value;
                FlashContext.SingleInstance.IsExecuteOtaWork = value;

            } }

        public static void KillProcess(string processName)
        {
            // Matching is by process name without the extension. A process that has already exited
            // or cannot be killed is skipped silently. The kills are not awaited, so processes may
            // still be exiting when this returns.
            Process[] killProcessList = Process.GetProcessesByName(processName);
            if (killProcessList != null)
            {
                foreach (var p in killProcessList)
                {
                    try
                    {
                        p.Kill();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first power of 1024 above the value, then scales back one step.
        /// </summary>
        public static string ConvertStorage(float data)
        {
            try
            {
                float iBuffer = data;
                int i = 0;
                double iTemp = 2;
                // Worked example: data 1536 gives 1536/1024 = 1.5 with i = 1, then 1536/1024² < 1
                // with i = 2. The loop ends, i drops to 1, and 0.00146 × 1024 = 1.5 prints as
                // "1.5Kb". For 3×1024³ the loop stops with i at 4, which becomes 3, so the result
                // is "3.0G".
                while (iTemp >= 1)
                {
                    double iTemp_A = 1;
                    for (int j = 0; j <= i; j++)
                    {
                        iTemp_A = iTemp_A * 1024;
                    }
                    iTemp = iBuffer / iTemp_A;
                    i++;
                }
                i--;
                iTemp = iTemp * 1024;
 
                // Values under 1024, zero, negatives and NaN all leave i at 0. Values of 1024⁵ and
                // above leave i at 5. Both cases fall through to "0Kb". Only one decimal is shown,
                // although the value was rounded to two.
                if (i == 1)
                {
                    var num = Math.Round(iTemp, 2);
                    return num.ToString("F1") + "Kb";
                }
                else if (i == 2)
                { 
                    var num = Math.Round(iTemp, 2);
                    return num.ToString("F1") + "M";
                }
                else if (i == 3)
                {
                    var num = Math.Round(iTemp, 2);
                    return num.ToString("F1") + "G";
                }
                else if (i == 4)
                {
                    var num = Math.Round(iTemp, 2);
                    return num.ToString("F1") + "T";
                }
                else
                {
                    return "0Kb";
                }
            }
            catch
            {
                return "0Kb";
            }
        }
    }
}
