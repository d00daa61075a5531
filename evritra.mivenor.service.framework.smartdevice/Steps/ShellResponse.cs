/*
 * Turns single output lines from a flashing tool into progress states, so a caller can follow a
 * download line by line. The constructor picks the tool family from the executable path, and
 * ParseResponse keeps its state in mStatus and mErrorCount across calls, so one instance follows
 * one run. Known lines are matched exactly after trimming. While downloading, lines that contain
 * the tool's progress phrase yield a percentage string through the out value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace evritra.mivenor.service.framework.smartdevice.Steps
{
    public class ShellResponse
    {
        public enum ShellCmdType
        {
            MTekFlashTool,
            QComFlashTool,
        }
        public enum ShellCmdStatus
        {
            None = 0,
            Connected,
            Downloading,
            Percentage,
            Completed,
            Error = -1,
        }

        /// <summary>
        /// Progress phrase for each tool. It is also used as a key in each response table, so a
        /// progress line can be reported as Percentage.
        /// </summary>
        static Dictionary<ShellCmdType, string> ShellCmdToPercentage = new Dictionary<ShellCmdType, string>{
        { ShellCmdType.MTekFlashTool, "% of image data has been sent" },
        { ShellCmdType.QComFlashTool, "Status=status_flash_download_percent_" }
        };

        static Dictionary<string, ShellCmdStatus> MTekResponseToStatus = new Dictionary<string, ShellCmdStatus>
        {
        { "BROM connected", ShellCmdStatus.Connected },
        { "executing DADownloadAll...", ShellCmdStatus.Downloading },
        { ShellCmdToPercentage[ShellCmdType.MTekFlashTool], ShellCmdStatus.Percentage},
        { "All command exec done!", ShellCmdStatus.Completed },

        { "SearchUSBPortPool failed!", ShellCmdStatus.Error },
        { "Failed to find USB port", ShellCmdStatus.Error },
        { "Connect BROM failed: S_BROM_CMD_STARTCMD_FAIL", ShellCmdStatus.Error },
        { "Connect BROM failed: S_TIMEOUT", ShellCmdStatus.Error },
        { "[BROM] Can not pass bootrom start command! Possibly target power up too early.", ShellCmdStatus.Error },
        { "Failed to Connect DA: S_FT_ENABLE_DRAM_FAIL", ShellCmdStatus.Error },
        { "[EMI] Enable DRAM Failed!", ShellCmdStatus.Error },
        { "Please check your load matches to your target which is to be downloaded.", ShellCmdStatus.Error },
        { "[DA] DA binary file contains an unsupported version in its header! Please ask for help.", ShellCmdStatus.Error },
        { "Failed to Connect DA: S_UNSUPPORTED_VER_OF_DA", ShellCmdStatus.Error },
    };

        static Dictionary<string, ShellCmdStatus> QComResponseToStatus = new Dictionary<string, ShellCmdStatus>
        {
        { "Status=status_flash_dut_connected", ShellCmdStatus.Connected },
        { "Status=status_flash_download_start", ShellCmdStatus.Downloading },
        { ShellCmdToPercentage[ShellCmdType.QComFlashTool], ShellCmdStatus.Percentage},
        { "Status=status_flash_download_end", ShellCmdStatus.Completed },
        { "Status=status_flash_download_failed", ShellCmdStatus.Error},
        };

        /// <summary>
        /// Number of Error lines that must be seen before the instance switches to the Error state.
        /// With 1 the first error line does it; with 3 the third one does.
        /// </summary>
        static Dictionary<ShellCmdType, int> NumberErrorsAllowed = new Dictionary<ShellCmdType, int>
        {
            {ShellCmdType.MTekFlashTool, 1 },
            {ShellCmdType.QComFlashTool, 3 },//may occur trasient error for 10s(#) when connect device with wrong firmware( HAL READ failed)
        };

        static Dictionary<ShellCmdType, Dictionary<string, ShellCmdStatus>> ShellCmdToResponse = new Dictionary<ShellCmdType, Dictionary<string, ShellCmdStatus>>
        {
            { ShellCmdType.MTekFlashTool, MTekResponseToStatus },
            { ShellCmdType.QComFlashTool, QComResponseToStatus },
        };

        public ShellResponse(string exe)
        {
            // Matching is by substring of the path, so a full path also works. Any other
            // executable throws NotSupportedException.
            if (exe.Contains("flash_tool.exe"))
                mShellCmd = ShellCmdType.MTekFlashTool;
            else if (exe.Contains("QDowloader.exe") || exe.Contains("QcomDLoader.exe"))
                mShellCmd = ShellCmdType.QComFlashTool;
            else
                throw new NotSupportedException();
        }

        // format response to remove empty space, filter information that not care.
        private ShellCmdType mShellCmd;
        public ShellCmdType ShellCmd { get { return mShellCmd; } }
        private ShellCmdStatus mStatus;
        private int mErrorCount;
        public ShellCmdStatus ParseResponse(string response, out string value)
        {
            // Returned when a line matches nothing. It is also returned in the Percentage and
            // Completed states, where lines are ignored.
            var cmdStatus = ShellCmdStatus.None;
            var resp = response.Trim();

            value = string.Empty;
            switch (mStatus)
            {
                // Before downloading, only exact matches count. Error is in this group, so a later
                // Connected or Downloading line can still move the state on.
                case ShellCmdStatus.Error:
                case ShellCmdStatus.None:
                case ShellCmdStatus.Connected:
                    if (ShellCmdToResponse[mShellCmd].TryGetValue(resp, out cmdStatus))
                    {
                        if (cmdStatus == ShellCmdStatus.Error)
                        {
                            // Each error line returns Error to the caller, but mStatus only
                            // becomes Error when the count reaches the tool's allowance; below
                            // that, the state stays as it was.
                            mErrorCount++;
                            if (mErrorCount == NumberErrorsAllowed[mShellCmd])
                                mStatus = ShellCmdStatus.Error;
                        }
                        else
                        {
                            mStatus = cmdStatus;
                        }
                        value = resp;
                    }
                    break;
                // Here an exact match, such as the completed or failed line, moves the state.
                // Otherwise the line is checked for the progress phrase.
                case ShellCmdStatus.Downloading:
                    if (ShellCmdToResponse[mShellCmd].TryGetValue(resp, out cmdStatus))
                    { mStatus = cmdStatus; }
                    else if (resp.Contains(ShellCmdToPercentage[mShellCmd]))
                    {
                        // Sets the returned status to Percentage. mStatus stays Downloading, so
                        // later progress lines are still parsed.
                        ShellCmdToResponse[mShellCmd].TryGetValue(ShellCmdToPercentage[mShellCmd], out cmdStatus);
                        string percent = "0";
                        if (mShellCmd == ShellCmdType.MTekFlashTool)
                        {
                            // get percentage value.
                            var index = resp.IndexOf('%');
                            // MTek lines start with the number, e.g. "45% of image data has been
                            // sent" gives "45".
                            percent = resp.Substring(0, index);
                        }
                        else if (mShellCmd == ShellCmdType.QComFlashTool)
                        {
                            // QCom lines end with the number after the prefix, e.g.
                            // "Status=status_flash_download_percent_37" gives "37".
                            percent = resp.Substring(ShellCmdToPercentage[mShellCmd].Length);
                        }

                        double curPercent;
                        // Values within 0.02 of 100 are rounded up: 99.99 gives 100 - 99.99 = 0.01
                        // < 0.02, so "100.0" is reported. Text that does not parse is passed on
                        // unchanged.
                        if (double.TryParse(percent, out curPercent))
                            if (100 - curPercent < 0.02)
                                percent = "100.0";

                        value = percent;
                    }
                    break;
                case ShellCmdStatus.Percentage:
                    break;
                case ShellCmdStatus.Completed:
                    break;
            }
            return cmdStatus;
        }
    }
}
