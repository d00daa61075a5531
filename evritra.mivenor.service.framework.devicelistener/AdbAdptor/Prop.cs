using System;
using System.Collections.Generic;

namespace evritra.mivenor.service.framework.devicelistener.AdbAdptor
{
    /// <summary>
    /// Caches getprop output. Fetch must run before GetProp finds anything.
    /// </summary>
    public class Prop
    {

        /// <summary>
        /// 相应属性的集合
        /// </summary>
        Dictionary<string, string> m_Props = new Dictionary<string, string>();

        /// <summary>
        /// 获取设备属性，此函数从adb下获取prop属性，为adb shell命令，结果通过字典返回。
        /// </summary>
        public bool Fetch()
        {
            bool bSucceed = true;

            try
            {
                // Cleared first so that a repeated Fetch drops stale values. If an exception
                // follows, false is returned and the partial table is kept.
                m_Props.Clear();
                AdbCommand cmd = AdbCmdRunner.FormAdbShellCommand(false, "getprop");
                string result = AdbCmdRunner.ExecuteAdbCommand(cmd, false);
                // According to the out put log, we know that the output message is 
                // formatted like this: [ro.build.type]: [user]
                // So we use the charactor "[ ]"  as the separator to split the info.
                string[] lines = result.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                string[] info;
                // Each line is one entry, whatever its line ends. Splitting "[ro.build.type]:
                // [user]" on the brackets gives exactly two parts. An empty value gives one part
                // and is skipped, and the first value for a key wins.
                foreach (var line in lines)
                {
                    info = line.Split(new string[] { "[", "]: [", "]" }, StringSplitOptions.RemoveEmptyEntries);
                    if (info.Length == 2 && !m_Props.ContainsKey(info[0]))
                    {
                        m_Props.Add(info[0], info[1]);
                    }
                }
            }
            catch (Exception)
            {
                bSucceed = false;
            }

            return bSucceed;
        }
        /// <summary>
        /// 获取指定的属性值， 根据Fetch获得的内容进行查表。
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetProp(string key)
        {
            string strResult = string.Empty;
            // TryGetValue sets strResult to null for a missing key, so the empty-string start
            // value is never returned then.
            m_Props.TryGetValue(key, out strResult);
            return strResult;
        }
    }
}
