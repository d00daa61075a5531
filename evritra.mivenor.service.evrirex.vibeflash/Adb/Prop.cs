/*
 * Holds the device's getprop output as a key-value map; Fetch refills it and GetProp reads it, as
 * AdbDevice.InitializeImple does.
 */
using System;
using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.vibeflash.Adb
{
    public class Prop
    {
        public bool Fetch()
        {
            bool Read = true;
            try
            {
                m_Props.Clear();

                // Entries are split on a doubled CRLF. Each "[key]: [value]" entry must give
                // exactly two parts, so entries with empty values are skipped, and the first of
                // any duplicate keys wins.
                string[] Results = AdbCmdRunner.ExecuteAdbCommand(AdbCmdRunner.FormAdbShellCommand(false, "getprop"), false).Split(new String[] { "\r\n\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string Line in Results)
                {
                    string[] Key_Value = Line.Split(new String[] { "[", "]: [", "]" }, StringSplitOptions.RemoveEmptyEntries);
                    if (Key_Value.Length == 2 && m_Props.ContainsKey(Key_Value[0]) == false)
                    {
                        m_Props.Add(Key_Value[0], Key_Value[1]);
                    }
                }
            }
            catch
            {
                Read = false;
            }

            return Read;
        }

        public string GetProp(string key)
        {
            string MyRet = string.Empty;
            // TryGetValue sets MyRet to null on a miss, so missing keys return null, not an empty
            // string.
            m_Props.TryGetValue(key, out MyRet);
            return MyRet;
        }

        private System.Collections.Generic.Dictionary<string, string> m_Props = new Dictionary<string, string>();
    }
}
